/*
 * Moves a trigger point as an undoable step, with the first position read at construction and
 * later moves of the same point merged into this command. Set writes the position into the content
 * object and into the matching timeline item's PositionInMs. It then refreshes the timeline from
 * the model before resuming updates.
 */
using Sympholight.Timeline.Control.Model;
using Sympholight.Timeline.Control.TimelineVM;
using Sympholight.Undo;
using SympholightCore.ContentModel;
using SympholightCore.Sequencer.ContentModel;
using System;
using ICommand = Sympholight.Undo.ICommand;

namespace Sympholight.Timeline.Control.Undo
{
	public class MoveTriggerPointCommand : AbstractCommand
	{
		private readonly TimeLineEditor _editor;
		private readonly DesignTimeContent _designTimeContent;
		private readonly Guid _triggerPointId;
		private readonly long _originalPosition;
		private long _targetPosition;

		public MoveTriggerPointCommand(DesignTimeContentObject triggerPoint, long targetPosition, TimeLineEditor editor, CommandManager.FocusDelegate focus)
			: base(focus)
		{
			_editor = editor;
			_designTimeContent = triggerPoint.Owner;
			_triggerPointId = triggerPoint.ID;
			_originalPosition = triggerPoint.GetPropertyValue(SequenceTriggerPoint.PropertyPosition);
			_targetPosition = targetPosition;
		}

		public override bool TryToMerge(ICommand followingCommand)
		{
			var c = followingCommand as MoveTriggerPointCommand;
			if (c != null && _triggerPointId == c._triggerPointId)
			{
				// Only the target changes on merge, so undo returns to the position before the
				// first move.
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
			// The local named cue holds the trigger point found by ID.
			var cue = _designTimeContent.Find(_triggerPointId);
			if (cue != null)
			{
				_editor.SuspendUpdateTimelineItem();
				cue.SetPropertyValue(SequenceTriggerPoint.PropertyPosition, position);
				_editor.FindTimelineItem(cue).PositionInMs = position;
				_editor.UpdateTimelineItemFromModel();
				_editor.ResumeUpdateTimelineItem();
			}
		}
	}
}
