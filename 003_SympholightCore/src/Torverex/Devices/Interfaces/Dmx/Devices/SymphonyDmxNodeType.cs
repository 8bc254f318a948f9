using Torverex.Devices.Configuration;

namespace Torverex.Devices.Interfaces.Dmx.Devices
{
	/// <summary>
	/// The device type of the Sympl DMX node (model SymplDmx); SymplNodeTypes.SymplDmx is its instance.
	/// </summary>
	public sealed class SymphonyDmxNodeType : SystemDeviceType
	{
		public SymphonyDmxNodeType()
			: base("Torverex", null, "Sympl DMX", null, "SymplDmx", false, null, null)
		{
		}
	}
}
