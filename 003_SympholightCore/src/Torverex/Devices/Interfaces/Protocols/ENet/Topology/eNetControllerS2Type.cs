using Torverex.Devices.Configuration;

namespace Torverex.Devices.Interfaces.Protocols.ENet.Topology
{
	/// <summary>
	/// The device type of the Butler S2 ENet controller (model ButlerS2); LegacyENetControllerTypes.ButlerS2 is its instance.
	/// </summary>
	public sealed class eNetControllerS2Type : SystemDeviceType
	{
		public eNetControllerS2Type()
			: base("Torverex", null, "Butler S2", null, "ButlerS2", false, null, null)
		{
		}
	}
}
