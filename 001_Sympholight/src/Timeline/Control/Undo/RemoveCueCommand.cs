/*
 * Makes no model change: it only suspends or resumes timeline updates on the editor, and start
 * chooses which.
 */
using Sympholight.Timeline.Control.Model;
using Sympholight.Undo;

namespace Sympholight.Timeline.Control.Undo
{
	public class RemoveCueCommand : AbstractCommand
	{
		private readonly TimeLineEditor _editor;
		private readonly bool _start;

		public RemoveCueCommand(bool start, TimeLineEditor editor, CommandManager.FocusDelegate focus)
			: base(focus)
		{
			_editor = editor;
			_start = start;
		}

		protected override void ExecuteCore()
		{
			// A start command suspends on execute and resumes on undo. An end command does the
			// reverse and refreshes from the model after resuming. A start and end pair placed
			// around other commands therefore keeps updates suspended between them in both
			// directions.
			if (_start)
				_editor.SuspendUpdateTimelineItem();
			else
			{
				_editor.ResumeUpdateTimelineItem();
				_editor.UpdateTimelineItemFromModel();
			}
		}

		protected override void UnExecuteCore()
		{
			if (_start)
			{
				_editor.ResumeUpdateTimelineItem();
				_editor.UpdateTimelineItemFromModel();
			}
			else
				_editor.SuspendUpdateTimelineItem();
		}
	}
}
