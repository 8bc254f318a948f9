using Torverex.Devices.Configuration;

namespace Torverex.Devices.Interfaces.Protocols.TiUsb.Topology
{
	/// <summary>
	/// The device type of the LCE3 USB interface (model Lce3); TiUsbInterfaceTypes.Lce3 is its instance.
	/// </summary>
	public sealed class Lce3Type : SystemDeviceType
	{
		public Lce3Type()
			: base("Torverex", null, "LCE3", null, "Lce3", false, null, null)
		{
		}
	}
}
