using Sympholight.Common.Utils;

namespace Sympholight.Timeline.Control.Commands
{
	public class PreviousCueCommand
	{
		private readonly DelegateCommand command;

		internal PreviousCueCommand(PreviewPlayer player)
		{
			// The player steps only while a sequence plays or is paused.
			command = new DelegateCommand(player.PrevCue);
		}

		public DelegateCommand Command => command;
	}
}
