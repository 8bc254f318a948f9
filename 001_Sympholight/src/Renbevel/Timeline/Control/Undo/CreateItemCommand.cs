/*
 * Undoable command that adds an item to a timeline track. The first execute builds the layout item
 * from the supplied item view model and then drops that view model. Undo writes the item's layout
 * and content to a persistent snapshot before removing it, and each later execute rebuilds the
 * item from that snapshot. The track is looked up by its GUID each time, and CoreCanExecute
 * refuses to run once that track is gone.
 */
using System;
using System.Collections.Generic;
using RenbevelCore.ContentModel;
using SympholightCore.ShowManagement.Persistence.TimelineLayoutModel;
using Renbevel.Timeline.Control.Model;
using Renbevel.Timeline.Control.TimelineVM;
using Renbevel.Undo;

namespace Renbevel.Timeline.Control.Undo
{
	public class CreateItemCommand : BasicItemCommand
	{
		#region Fields

		private readonly TimeLineEditor _editor;
		private ItemVM _itemVM;
		private readonly Guid _containingTrackID;
		private Guid _itemID = Guid.Empty;
		private PersistentTimelineLayoutItem _persistentTimelineItem;
		private DesignTimeContentObject _contentItem;

		#endregion Fields

		#region Constructors

		public CreateItemCommand(ItemVM itemVM, Guid trackGuid, DesignTimeContent designTimeContent, RuntimeContent runtime, TimeLineEditor editor, CommandManager.FocusDelegate focus)
			: base(designTimeContent, runtime, focus)
		{
			_editor = editor;
			_itemVM = itemVM;
			_contentItem = _itemVM.Content;
			// The extra reference keeps the content object alive until the first execute converts
			// the view model. It is released there only if the new layout item points at a
			// different content object.
			_contentItem.AddReference();
			_containingTrackID = trackGuid;
		}

		#endregion Constructors

		#region AbstractCommand members

		protected override void ExecuteCore()
		{
			var trackObject = _editor.GetLayoutObject(_containingTrackID) as TimelineLayoutTrack;

			if (trackObject != null)
			{
				if (_persistentTimelineItem == null)
				{
					if (_itemVM == null)
					{
						// Reached only when there is no snapshot and the view model was already
						// used, for example after an undo that found no item to snapshot.
						log4net.LogManager.GetLogger("Undo", "Debug").Error("CreateItemCommand - Invalid internal data state uncountered when executing command");
						return;
					}

					var layoutObject = new Layout2LayoutConversion(_itemVM, trackObject.TrackVm, _editor).CreateTimelineLayoutItem();
					_itemID = layoutObject.ID;
					_itemVM = null;
					//Last command didnt release this when it should
					if (layoutObject.ContentID != _contentItem.ID)
					{
						_contentItem.Release();
					}
					_contentItem = null;
					_editor.AddLayoutObject(layoutObject, trackObject.TrackVm.TrackModel);

					_editor.NotifyChange();
				}
				else
				{
					var contentObj = ReadPersistenContentItems(_persistentTimelineItem.ContentID);
					var item = _editor.LayoutMap.Persistent2LayoutObject(_persistentTimelineItem, _designTimeContent, _editor) as TimelineLayoutItem;
					contentObj.Release();

					// Undo finds the item through the _itemID recorded on the first execute, so
					// the rebuilt item must carry that same ID for a later undo to find it.
					_editor.AddLayoutObject(item, trackObject);

					_editor.NotifyChange();
				}
			}
		}

		protected override void UnExecuteCore()
		{
			var parentTrack = _editor.GetLayoutObject(_containingTrackID) as TimelineLayoutTrack;
			var deletedItem = _editor.GetLayoutObject(_itemID) as TimelineLayoutItem;

			if (parentTrack != null && deletedItem != null)
			{
				// create persistent control. Is needed for redo command
				_persistentTimelineItem = new PersistentTimelineLayoutItem { Tracks = new List<PersistentTimelineLayoutTrack>(), AnimationTracks = new List<PersistentAnimationTrack>() };
				PersistentModelWriter.WriteLayoutItem(deletedItem, _persistentTimelineItem);
				// save content changes because after removing item, all content will be released
				SavePersistentContentItems(deletedItem.ContentID);
				//Remove encapsulating item
				_editor.RemoveLayoutObject(deletedItem, parentTrack);
				_editor.NotifyChange();

				//since its removed it cant be involved in selection
				_editor.SelectionUpdateSuggested();

				// Cleanup runs only after the content was saved above, so the snapshot already
				// holds whatever cleanup discards.
				_designTimeContent.Cleanup();
				_runtimeContent.Cleanup();
			}
		}

		protected override Boolean CoreCanExecute()
		{
			if (_containingTrackID != Guid.Empty && null != _editor.GetLayoutObject(_containingTrackID) as TimelineLayoutTrack)
			{
				return true;
			}

			return false;
		}

		protected override Boolean CoreCanUnExecute()
		{
			return true;
		}

		#endregion AbstractCommand members
	}
}
