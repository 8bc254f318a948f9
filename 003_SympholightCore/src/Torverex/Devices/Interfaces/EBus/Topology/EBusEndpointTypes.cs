using Torverex.Devices.Configuration;

namespace Torverex.Devices.Interfaces.EBus.Topology
{
	/// <summary>
	/// The system device types of the endpoints on an eBus line (the Glasstouch panels).
	/// </summary>
	public static class EBusEndpointTypes
	{
		public static readonly SystemDeviceType TorverexGlasstouchT6 = Create("TorverexGlasstouchT6", "Glasstouch T6");

		public static readonly SystemDeviceType TorverexGlasstouchT6R = Create("TorverexGlasstouchT6R", "Glasstouch T6R");

		public static readonly SystemDeviceType TorverexGlasstouchT12 = Create("TorverexGlasstouchT12", "Glasstouch T12");

		private static SystemDeviceType Create(string modelId, string displayName)
		{
			return new SystemDeviceType("Torverex", null, displayName, null, modelId, false, null, null);
		}
	}
}
