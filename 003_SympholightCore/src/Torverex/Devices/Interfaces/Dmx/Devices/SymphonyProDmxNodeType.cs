using Torverex.Devices.Configuration;

namespace Torverex.Devices.Interfaces.Dmx.Devices
{
	/// <summary>
	/// The device type of the Sympl Pro DMX node (model SymplProDmx); SymplNodeTypes.SymplProDmx is its instance.
	/// </summary>
	public sealed class SymphonyProDmxNodeType : SystemDeviceType
	{
		public SymphonyProDmxNodeType()
			: base("Torverex", null, "Sympl Pro DMX", null, "SymplProDmx", false, null, null)
		{
		}
	}
}
