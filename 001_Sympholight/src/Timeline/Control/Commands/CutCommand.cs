/*
 * Cuts the timeline selection. It copies the selection, anchored at the last selected item,
 * through the copy-paste manager, then removes each selected item from the selection and deletes
 * its effect item. The command is enabled only while CanExecuteCut holds.
 */
using Torverex.Content.Model;
using Sympholight.Common.Utils;
using Sympholight.Timeline.Control.TimelineVM;
using Sympholight.Timeline.View;
using Sympholight.Timeline.ViewModel;

namespace Sympholight.Timeline.Control.Commands
{
	public class CutCommand
	{
		private readonly CopyPasteManager copyPasteManager;
		private readonly TimelineSelection timelineSelection;
		private readonly DelegateCommand command; 

		internal CutCommand(CopyPasteManager copyPasteManager)
		{
			this.copyPasteManager = copyPasteManager;
			timelineSelection = TimelineSelection.Instance;
			command = new DelegateCommand(ExecuteCut, CanExecuteCut);
		}

		public DelegateCommand Command => command;

		public void ExecuteCut()
		{
			// The layer is captured before the removals and written back after them, so the
			// selection keeps the layer it had when the cut began.
			TimelineLayer timelineLayer = timelineSelection.Layer;

			copyPasteManager.CopyCurrentSelection(timelineSelection.LastSelectedItem);

			// The deletions form one manipulation, as the delete command's do, so that the sequence
			// manager records them as one undoable removal.
			TimelineLayer.TL.RaiseStartManipulation();
			foreach (IItemContent itemContent in timelineSelection.Items)
			{
				timelineSelection.RemoveItem(itemContent);
				itemContent.EffectItem.Delete();
			}
			TimelineLayer.TL.RaiseEndManipulation();

			timelineSelection.Layer = timelineLayer;
		}

		public bool CanExecuteCut()
		{
			// Enabled only when the last selected item is an ItemVM whose content has a nested
			// render effect, and the selection allows deletion.
			return timelineSelection.LastSelectedItem is ItemVM item && item.Content.GetNestedRenderEffect() != null && timelineSelection.CanDelete();
		}
	}
}
