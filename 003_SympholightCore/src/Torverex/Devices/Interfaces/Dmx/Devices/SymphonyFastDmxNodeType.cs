using Torverex.Devices.Configuration;

namespace Torverex.Devices.Interfaces.Dmx.Devices
{
	/// <summary>
	/// The device type of the Sympl Fast DMX node (model SymplFastDmx); SymplNodeTypes.SymplFastDmx is its instance.
	/// </summary>
	public sealed class SymphonyFastDmxNodeType : SystemDeviceType
	{
		public SymphonyFastDmxNodeType()
			: base("Torverex", null, "Sympl Fast DMX", null, "SymplFastDmx", false, null, null)
		{
		}
	}
}
