/*
 * Removes a track from its parent layout item as an undoable step and rebuilds it from a
 * persistent snapshot on undo. The snapshot is written on the first execute and reused on every
 * redo. The track's index in its parent is kept so undo can insert the rebuilt track at the same
 * place.
 */
using System;
using Sympholight.Timeline.Control.Model;
using Sympholight.Timeline.Control.TimelineVM;
using System.Collections.Generic;
using SympholightCore.ContentModel;
using SympholightCore.ShowManagement.Persistence.TimelineLayoutModel;
using ICommand = Sympholight.Undo.ICommand;
using Sympholight.Undo;

namespace Sympholight.Timeline.Control.Undo
{
	public class RemoveTrackCommand : AbstractCommand
	{
		private readonly TimeLineEditor _editor;
		private readonly Guid _parentLayoutId;
		private readonly Guid _trackLayoutId;
		private readonly DesignTimeContent _designTimeContent;
		private int _trackIndex;
		private PersistentTimelineLayoutTrack _persistentTrack;

		public RemoveTrackCommand(TrackVM track, TimeLineEditor editor, CommandManager.FocusDelegate focus)
			:base(focus)
		{
			_editor = editor;
			_parentLayoutId = track.TrackModel.Parent.ID;
			_trackLayoutId = track.TrackModel.ID;
			_designTimeContent = _editor.GetDesignTimeContent();
		}

		protected override void ExecuteCore()
		{
			var parent = _editor.FindTimelineLayoutModelObject(_parentLayoutId) as TimelineLayoutItem;
			var track = _editor.FindTimelineLayoutModelObject(_trackLayoutId) as TimelineLayoutTrack;
			// The snapshot is taken only once, so a redo after an undo works from the state
			// captured at the first removal.
			if (_persistentTrack == null)
			{
				_persistentTrack = new PersistentTimelineLayoutTrack
				{
					Items = new List<PersistentTimelineLayoutItem>()
				};
				PersistentModelWriter.WriteLayoutTrack(track, _persistentTrack);
			}
			if (parent != null && track != null)
			{
				_trackIndex = parent.Children.IndexOf(track);
				if (!_editor.RemoveTimelineLayoutModelObject(track))
				{
					// A failed removal sets the index to -1, which makes CoreCanUnExecute false
					// and makes UnExecuteCore skip the restore.
					_trackIndex = -1;
				}
			}
		}

		protected override void UnExecuteCore()
		{
			if (_trackIndex >= 0 && _persistentTrack != null)
			{
				var parent = _editor.FindTimelineLayoutModelObject(_parentLayoutId) as TimelineLayoutItem;
				// Undo builds a new track from the snapshot each time instead of reusing the
				// removed object.
				var track = PersistentModelReader.ReadTrack(_persistentTrack, _designTimeContent, _editor);

				if (parent != null && track != null)
				{
					_editor.AddTimelineLayoutModelObject(parent, track, _trackIndex);
				}
			}
		}

		protected override bool CoreCanExecute()
		{
			return	_editor != null &&
					_parentLayoutId != Guid.Empty &&
					_trackLayoutId != Guid.Empty;
		}

		protected override bool CoreCanUnExecute()
		{
			return	_trackIndex >= 0 &&
					_persistentTrack != null;
		}
	}
}
