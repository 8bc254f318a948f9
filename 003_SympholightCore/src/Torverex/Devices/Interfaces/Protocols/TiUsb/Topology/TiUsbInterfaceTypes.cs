using Torverex.Devices.Configuration;

namespace Torverex.Devices.Interfaces.Protocols.TiUsb.Topology
{
	/// <summary>
	/// The system device types of the USB interfaces that the TI USB service drives (LCE2, LCE3).
	/// </summary>
	public static class TiUsbInterfaceTypes
	{
		public static readonly SystemDeviceType Lce2 = Create("Lce2", "LCE2");

		public static readonly SystemDeviceType Lce3 = Create("Lce3", "LCE3");

		private static SystemDeviceType Create(string modelId, string displayName)
		{
			return new SystemDeviceType("Torverex", null, displayName, null, modelId, false, null, null);
		}
	}
}
