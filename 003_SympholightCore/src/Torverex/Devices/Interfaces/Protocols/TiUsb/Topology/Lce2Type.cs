using Torverex.Devices.Configuration;

namespace Torverex.Devices.Interfaces.Protocols.TiUsb.Topology
{
	/// <summary>
	/// The device type of the LCE2 USB interface (model Lce2); TiUsbInterfaceTypes.Lce2 is its instance.
	/// </summary>
	public sealed class Lce2Type : SystemDeviceType
	{
		public Lce2Type()
			: base("Torverex", null, "LCE2", null, "Lce2", false, null, null)
		{
		}
	}
}
