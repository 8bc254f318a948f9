using Torverex.Devices.Configuration;

namespace Torverex.Devices.Interfaces.Dmx.Devices
{
	/// <summary>
	/// The device type of the Sympl Essential node (model SymplEssential); SymplNodeTypes.SymplEssential is its instance.
	/// </summary>
	public sealed class SymphonyEssentialNodeType : SystemDeviceType
	{
		public SymphonyEssentialNodeType()
			: base("Torverex", null, "Sympl Essential", null, "SymplEssential", false, null, null)
		{
		}
	}
}
