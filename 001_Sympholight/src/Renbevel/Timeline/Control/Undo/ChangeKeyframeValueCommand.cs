using System;
using Renbevel.Timeline.Control.Model;
using Renbevel.Timeline.Control.TimelineVM;
using Renbevel.Undo;

namespace Renbevel.Timeline.Control.Undo
{
	/// <summary>
	/// Changes the value of one keyframe, found by item id, track index and key index so it still
	/// resolves after the layout objects are rebuilt.
	/// </summary>
	public class ChangeKeyframeValueCommand<T> : AbstractCommand where T : IConvertible
	{
		#region Fields

		/// <summary>
		/// The TimeLineEditor object
		/// </summary>
		private readonly TimeLineEditor _editor;
		/// <summary>
		/// The GUID of the the ITimelineLayoutItem that the Keyframe is in
		/// </summary>
		private readonly Guid _timelineItemGuid;
		/// <summary>
		/// The track number that the Keyframe is in
		/// </summary>
		private readonly Int32 _trackIndex;
		/// <summary>
		/// The keyframe number in the track that the keyframe is in
		/// </summary>
		private readonly Int32 _keyFrameIndex;
		/// <summary>
		/// The current value of the keyframe command
		/// </summary>
		private readonly T _oldValue;
		/// <summary>
		/// The target value of the keyframe command
		/// </summary>
		private T _newValue;

		#endregion Fields

		#region Constructors

		public ChangeKeyframeValueCommand(TimelineLayoutAnimationTrack track, Int32 index, T source, T target, CommandManager.FocusDelegate focus)
			: base(focus)
		{
			_editor = track.Editor;
			_timelineItemGuid = track.Parent.ID;
			// The track is stored by its position among the item's animation tracks; adding or
			// reordering tracks moves that position.
			_trackIndex = ((TimelineLayoutItem)track.Parent).GetAnimationTracks().IndexOf(track);
			_keyFrameIndex = index;
			
			_oldValue = source;
			_newValue = target;
		}

		#endregion Constructors

		#region AbstractCommand members

		/// <summary>
		/// A following change to the same keyframe is folded into this one, so undo goes straight
		/// back to the first old value.
		/// </summary>
		public override Boolean TryToMerge(ICommand followingCommand)
		{
			ChangeKeyframeValueCommand<T> command = followingCommand as ChangeKeyframeValueCommand<T>;

			if (null != command &&
				_timelineItemGuid == command._timelineItemGuid &&
				_trackIndex == command._trackIndex &&
				_keyFrameIndex == command._keyFrameIndex)
			{
				_newValue = command._newValue;
				return true;
			}

			return false;
		}

		protected override void ExecuteCore()
		{
			SetValue(_newValue);
		}

		protected override void UnExecuteCore()
		{
			SetValue(_oldValue);
		}
		#endregion AbstractCommand members

		#region Methods

		/// <summary>
		/// Sets the Value for the Keyframe
		/// </summary>
		/// <param name="value">The value we are setting the Keyframe to</param>
		private void SetValue(T value)
		{
			var l = _editor.GetLayoutObject(_timelineItemGuid) as TimelineLayoutItem;
			// A track index beyond the current track count makes the change a no-op.
			if ((l != null) && (l.GetAnimationTracks().Count > _trackIndex))
			{
				var at = l.GetAnimationTracks()[_trackIndex];
				if (at != null)
				{
					// The key index is not range-checked, so a stale index throws here.
					var item = ((AnimationLayer)at.Layer.Layer).Items[_keyFrameIndex] as AnimationKey;
					if (item != null)
					{
						var kf = (KeyFrameVM<T>)item.Context;

						kf.SetValue(value);

						// The chart point is updated from the view model value so the drawn key
						// matches the stored value.
						item.Value = kf.ToDouble();
					}
				}
			}
		}

		#endregion Methods
	}
}
