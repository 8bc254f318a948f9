using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.Descriptors;

namespace SympholightCore.Workflow.Blocks.Signals.Model
{
	/// <summary>
	/// The ports that tell a block whose ports are set up in a configuration dialog that the
	/// dialog is open (active) or its changes are held back (paused).
	/// </summary>
	public class PlaceholderInputsBlock
	{
		public static readonly BoolPortDescriptor ConfigurationModeActivePort = new BoolPortDescriptor("ConfigurationModeActive", "Configuration mode active", PortDirection.In, AllowedPortModes.Passive);

		public static readonly BoolPortDescriptor ConfigurationModePausedPort = new BoolPortDescriptor("ConfigurationModePaused", "Configuration mode paused", PortDirection.In, AllowedPortModes.Passive);
	}
}
