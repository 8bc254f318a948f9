/*
 * Reorders a track within the children of its parent layout item as an undoable step. The track's
 * index at construction is kept for undo. Move finds both objects by ID, removes the track and
 * inserts it again at the wanted index.
 */
using System;
using Sympholight.Timeline.Control.Model;
using Sympholight.Timeline.Control.TimelineVM;
using Sympholight.Undo;

namespace Sympholight.Timeline.Control.Undo
{
	public class MoveTrackCommand : AbstractCommand
	{
		private readonly TimeLineEditor _editor;
		private readonly Guid _trackLayoutId;
		private readonly Guid _parentLayoutId;
		private readonly int _index;
		private readonly int _targetIndex;

		public MoveTrackCommand(TimelineLayoutTrack track, TimelineLayoutItem parent, int targetIndex, TimeLineEditor editor, CommandManager.FocusDelegate focus)
			:base(focus)
		{
			_editor = editor;
			_trackLayoutId = track.ID;
			_parentLayoutId = parent.ID;
			_index = parent.Children.IndexOf(track);
			_targetIndex = targetIndex;
		}

		public override string GetUndoDescription()
		{
			return "Track Move";
		}

		public override string GetRedoDescription()
		{
			return "Track Move";
		}

		protected override void ExecuteCore()
		{
			Move(_targetIndex);
		}

		protected override void UnExecuteCore()
		{
			Move(_index);
		}

		private void Move(int targetIndex)
		{
			var parent = _editor.FindTimelineLayoutModelObject(_parentLayoutId) as TimelineLayoutItem;
			var track = _editor.FindTimelineLayoutModelObject(_trackLayoutId) as TimelineLayoutTrack;
			if (parent == null || track == null)
				return;
			_editor.SuspendUpdateTimelineItem();
			// The index applies to the list after removal. With children A, B, C, moving A to 2
			// gives B, C, A, and undoing to 0 gives A, B, C again.
			parent.RemoveChild(track);
			parent.InsertChild(track, targetIndex);

			_editor.PositionUpdateTimelineItem();
			_editor.UpdateTimelineItem(parent);
			_editor.ResumeUpdateTimelineItem();
		}
	}
}
