/*
 * Changes the length of a cue as an undoable step, with the length before the change read once at
 * construction. Consecutive commands for the same cue merge into one. Both directions go through
 * SetLength, which finds the cue by ID and writes the length while timeline updates are suspended.
 */
using System;
using Sympholight.Timeline.Control.Model;
using Sympholight.Undo;
using SympholightCore.ContentModel;
using SympholightCore.Sequencer.ContentModel;

namespace Sympholight.Timeline.Control.Undo
{
	public class MoveCueCommand : AbstractCommand
	{
		private readonly TimeLineEditor _editor;
		private readonly DesignTimeContent _designTimeContent;
		private readonly Guid _cueId;
		private readonly long _originalLength;
		private long _targetLength;

		public MoveCueCommand(DesignTimeContentObject cue, long targetLength, TimeLineEditor editor, CommandManager.FocusDelegate focus)
			:base(focus)
		{
			_editor = editor;
			_designTimeContent = cue.Owner;
			_cueId = cue.ID;
			_originalLength = cue.GetPropertyValue(SequenceCue.PropertyLength);
			_targetLength = targetLength;
			AllowToMergeWithPrevious = true;
		}

		public override bool TryToMerge(ICommand followingCommand)
		{
			var c = followingCommand as MoveCueCommand;
			if (c != null && _cueId == c._cueId)
			{
				// Only the target is taken from the later command, and the original length stays
				// that of the first. After lengths 10, 20 and then 30 are applied, one undo
				// restores the length held before 10.
				_targetLength = c._targetLength;
				return true;
			}
			return false;
		}

		protected override void ExecuteCore()
		{
			SetLength(_targetLength);
		}

		protected override void UnExecuteCore()
		{
			SetLength(_originalLength);
		}

		private void SetLength(long length)
		{
			var cue = _designTimeContent.Find(_cueId);
			if (cue != null)
			{
				_editor.SuspendUpdateTimelineItem();
				cue.SetPropertyValue(SequenceCue.PropertyLength, length);
				_editor.ResumeUpdateTimelineItem();
				_editor.UpdateTimelineItemFromModel();
			}
		}
	}
}
