/*
 * Removes a layout item from a track as an undoable step and keeps a persistent snapshot of the
 * item and its content so undo can rebuild it. Execute writes the snapshot when needed, removes
 * the item, cleans up design-time and runtime content and redraws. Undo reads the content back,
 * maps the snapshot to a new layout item and adds it to the track found by ID.
 */
using System;
using Sympholight.Timeline.Control.Model;
using Sympholight.Timeline.Control.TimelineVM;
using SympholightCore.ContentModel;
using SympholightCore.ShowManagement.Persistence.TimelineLayoutModel;
using ICommand = Sympholight.Undo.ICommand;
using Sympholight.Undo;

namespace Sympholight.Timeline.Control.Undo
{
	public class RemoveItemCommand : BasicItemCommand
	{
		private Guid _itemID;
		private readonly Guid _trackID;
		private readonly TimeLineEditor _editor;
		/// <summary>
		/// The snapshot is created together with the command and filled by an ExecuteCore run that
		/// takes the second branch and finds the item.
		/// </summary>
		private readonly PersistentTimelineLayoutItem _persistentItem = new PersistentTimelineLayoutItem();

		public RemoveItemCommand(ItemVM item, TrackVM track, TimeLineEditor editor,
			DesignTimeContent designTimeContent,
			RuntimeContent runtime,
			CommandManager.FocusDelegate focus)
			:base(designTimeContent, runtime, focus)
		{
			_itemID = item.ItemModel.ID;
			_trackID = track.TrackModel.ID;
			_editor = editor;
		}

		protected override void ExecuteCore()
		{
			// When the snapshot already carries a non-empty ID, the item is removed by ID and the
			// stored snapshot is kept as it is instead of being written again.
			if (!_persistentItem.ID.Equals(Guid.Empty))
			{
				var track = _editor.FindTimelineLayoutModelObject(_trackID) as TimelineLayoutTrack;
				_editor.RemoveTimelineLayoutModelObject(_itemID, track);
			}
			else 
			{
				var track = _editor.FindTimelineLayoutModelObject(_trackID) as TimelineLayoutTrack;
				var item = _editor.FindTimelineLayoutModelObject(_itemID) as TimelineLayoutItem;
				if (item != null)
				{
					PersistentModelWriter.WriteLayoutItem(item, _persistentItem);
					SavePersistentContentItems(item.ContentID);
					_editor.RemoveTimelineLayoutModelObject(item, track);
				}
			}

			_designTimeContent.Cleanup();
			_runtimeContent.Cleanup();
			_editor.RedrawTimelineLayout();
		}

		protected override void UnExecuteCore()
		{
			DesignTimeContentObject layoutContent = ReadPersistenContentItems(_persistentItem.ContentID);
			var newItem = _editor.LayoutMap.MapPersistentItems(_persistentItem, _editor.CurrentSequence?.Owner, _editor);
			// The content read back is released once mapping is done.
			layoutContent.Release();
			
			var track = _editor.FindTimelineLayoutModelObject(_trackID) as TimelineLayoutTrack;

			if (newItem != null && track != null)
			{
				_editor.AddTimelineLayoutModelObject(newItem, track);
				_editor.RedrawTimelineLayout();
			}
		}

		protected override bool CoreCanExecute()
		{
			return	_editor.FindTimelineLayoutModelObject(_trackID) is TimelineLayoutTrack &&
					!_itemID.Equals(Guid.Empty);
		}

		protected override bool CoreCanUnExecute()
		{
			var track = _editor.FindTimelineLayoutModelObject(_trackID) as TimelineLayoutTrack;

			return	_persistentItem != null &&
					track != null;
		}
	}
}
