/*
 * Deletes an animation keyframe as an undoable step. The constructor keeps the key's position and
 * the value of its collection property. Execute finds the key by position divided by 50 and
 * deletes it through its view model. Undo writes the kept value back into the key frames property
 * of the track's animation description.
 */
using Sympholight.Timeline.Control.Model;
using Sympholight.Timeline.Control.TimelineVM;
using Sympholight.Undo;
using SympholightCore.ContentModel;
using SympholightCore.Effects.Model.Animation;
using SympholightCore.ShowManagement.Persistence.TimelineLayoutModel;
using ICommand = Sympholight.Undo.ICommand;

namespace Sympholight.Timeline.Control.Undo
{
	public class RemoveKeyframeCommand : AbstractCommand
	{
		private readonly TimelineLayoutAnimationTrack _trackLayout;
		private readonly TimeLineEditor _editor;
		private readonly long _position;
		private readonly object _oldKeyFrames;

		public RemoveKeyframeCommand(TimelineLayoutAnimationTrack track, KeyFrameVM keyFrame, TimeLineEditor editor, CommandManager.FocusDelegate focus)
			:base(focus)
		{
			_editor = editor;
			_trackLayout = track;
			_position = keyFrame.Position;
			var p = keyFrame.CollectionProperty;
			_oldKeyFrames = p.GetValue();
		}

		protected override void ExecuteCore()
		{
			// Integer division by 50 turns a position of 1234 into a lookup of key 24. If no key
			// is found there, nothing changes and updates are not suspended.
			var key = ((AnimationLayer)_trackLayout.Layer.Layer).GetKey(_position / 50);
			if (key != null)
			{
				_editor.SuspendUpdateTimelineItem();
				((KeyFrameVM)key.Context).Delete();
				_trackLayout.Layer.UpdateRelatedObjects();
				_editor.ResumeUpdateTimelineItem();
			}
			
			
		}

		protected override void UnExecuteCore()
		{
			_editor.SuspendUpdateTimelineItem();
			_trackLayout.AnimationSpec.FindPropertyByIdentifier(KeyFrameAnimationDescription.PropertyNameKeyFrames)
				.Value = _oldKeyFrames;
			_trackLayout.Layer.UpdateRelatedObjects();
			_editor.ResumeUpdateTimelineItem();
		}
	}
}
