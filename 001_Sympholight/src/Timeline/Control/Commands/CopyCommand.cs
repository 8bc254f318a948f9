using Sympholight.Common.Utils;
using Sympholight.Timeline.Control.TimelineVM;
using Sympholight.Timeline.View;

namespace Sympholight.Timeline.Control.Commands
{
	public class CopyCommand
	{
		private readonly CopyPasteManager copyPasteManager;
		private readonly TimelineSelection timelineSelection;
		private readonly DelegateCommand command;

		internal CopyCommand(CopyPasteManager copyPasteManager)
		{
			this.copyPasteManager = copyPasteManager;
			timelineSelection = TimelineSelection.Instance;
			command = new DelegateCommand(ExecuteCopy, CanExecuteCopy);
		}

		public DelegateCommand Command => command;

		/// <summary>
		/// Copies the last selected item; the copy manager keeps it until the next copy.
		/// </summary>
		public void ExecuteCopy()
		{
			copyPasteManager.CopyCurrentSelection(timelineSelection.LastSelectedItem);
		}

		/// <summary>
		/// Needs a last selected item view model whose content has a nested render effect; unlike
		/// cut, copying leaves the sequence unchanged, so it needs no editable selection.
		/// </summary>
		public bool CanExecuteCopy()
		{
			return timelineSelection.LastSelectedItem is ItemVM item && item.Content.GetNestedRenderEffect() != null;
		}
	}
}
