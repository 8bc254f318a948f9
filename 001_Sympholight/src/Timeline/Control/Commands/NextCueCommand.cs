using Sympholight.Common.Utils;

namespace Sympholight.Timeline.Control.Commands
{
	public class NextCueCommand
	{
		private readonly DelegateCommand command;

		internal NextCueCommand(PreviewPlayer player)
		{
			// The player steps only while a sequence plays or is paused.
			command = new DelegateCommand(player.NextCue);
		}

		public DelegateCommand Command => command;
	}
}
