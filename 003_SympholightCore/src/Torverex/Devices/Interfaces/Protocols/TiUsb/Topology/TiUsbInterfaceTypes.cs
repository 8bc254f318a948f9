using Torverex.Devices.Configuration;

namespace Torverex.Devices.Interfaces.Protocols.TiUsb.Topology
{
	/// <summary>
	/// The system device types of the USB interfaces that the TI USB service drives (LCE2, LCE3).
	/// </summary>
	public static class TiUsbInterfaceTypes
	{
		public static readonly SystemDeviceType Lce2 = new Lce2Type();

		public static readonly SystemDeviceType Lce3 = new Lce3Type();

		private static SystemDeviceType Create(string modelId, string displayName)
		{
			return new SystemDeviceType("Torverex", null, displayName, null, modelId, false, null, null);
		}
	}
}
