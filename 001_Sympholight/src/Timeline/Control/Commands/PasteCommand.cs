using Sympholight.Common.Utils;
using Sympholight.Timeline.View;

namespace Sympholight.Timeline.Control.Commands
{
	public class PasteCommand
	{
		private readonly CopyPasteManager copyPasteManager;
		private readonly TimelineSelection timelineSelection;
		private readonly DelegateCommand command;

		internal PasteCommand(CopyPasteManager copyPasteManager)
		{
			this.copyPasteManager = copyPasteManager;
			timelineSelection = TimelineSelection.Instance;
			command = new DelegateCommand(ExecutePaste, CanExecutePaste);
		}

		public DelegateCommand Command => command;

		/// <summary>
		/// Pastes onto the selected track, after its last item (not at the mouse position, as the
		/// command comes from the toolbar).
		/// </summary>
		public void ExecutePaste()
		{
			copyPasteManager.Paste(false);
		}

		/// <summary>
		/// Needs something copied and a selected track to paste onto.
		/// </summary>
		public bool CanExecutePaste()
		{
			return copyPasteManager.CanPaste() && (timelineSelection.SubLayer ?? timelineSelection.Layer) != null;
		}
	}
}
