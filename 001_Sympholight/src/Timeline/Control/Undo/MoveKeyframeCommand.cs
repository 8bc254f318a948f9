/*
 * Moves an animation keyframe to a new position as an undoable step. The key is addressed by three
 * values captured at construction: the ID of the layout item that owns the track, the track's
 * index among that item's animation tracks, and the key's index within its layer. Set resolves
 * this address again on every run, and returns early if the layout item is gone or has too few
 * tracks.
 */
using System;
using Sympholight.Timeline.Control.Model;
using Sympholight.Timeline.Control.TimelineVM;
using Sympholight.Undo;
using SympholightCore.Effects.Model;
using ICommand = Sympholight.Undo.ICommand;

namespace Sympholight.Timeline.Control.Undo
{
	public class MoveKeyframeCommand : AbstractCommand
	{
		private readonly TimeLineEditor _editor;
		private readonly Guid _trackLayoutID;
		private readonly int _trackIndex;
		private readonly int _keyIndex;
		private readonly long _originalPosition;
		private long _targetPosition;

		public MoveKeyframeCommand(TimelineLayoutAnimationTrack track, KeyFrameVM keyFrame, long tagetPosition, CommandManager.FocusDelegate focus)
			:base(focus)
		{
			_editor = track.Editor;
			_trackLayoutID = track.Parent.ID;
			_trackIndex = ((TimelineLayoutItem)track.Parent).GetAnimationTracks().IndexOf(track);
			_originalPosition = keyFrame.Position;
			_keyIndex = keyFrame.Index;
			_targetPosition = tagetPosition;
		}

		public override bool TryToMerge(ICommand followingCommand)
		{
			var c = followingCommand as MoveKeyframeCommand;
			// Two commands merge only when all three parts of the address match; the later target
			// then replaces this one's.
			if (c != null && _trackLayoutID == c._trackLayoutID && _trackIndex == c._trackIndex && _keyIndex == c._keyIndex)
			{
				_targetPosition = c._targetPosition;
				return true;
			}
			return false;
		}

		protected override void ExecuteCore()
		{
			Set(_targetPosition);
		}

		protected override void UnExecuteCore()
		{
			Set(_originalPosition);
		}

		private void Set(long position)
		{
			var l = _editor.FindTimelineLayoutModelObject(_trackLayoutID) as TimelineLayoutItem;
			if (l == null || l.GetAnimationTracks().Count <= _trackIndex)
				return;
			var t = l.GetAnimationTracks()[_trackIndex];

			_editor.SuspendUpdateTimelineItem();
			var key = ((AnimationLayer)t.Layer.Layer).Items[_keyIndex] as AnimationKey;
			if (key != null)
			{
				((KeyFrameVM)key.Context).Position = position;
				// The view model keeps the position as given, while the key's start is that
				// position divided by 50 with integer division, so 1234 becomes 24.
				key.Start = position / 50;
			}
			_editor.ResumeUpdateTimelineItem();
		}
	}
}
