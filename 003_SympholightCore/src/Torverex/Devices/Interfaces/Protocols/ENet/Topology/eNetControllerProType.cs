using Torverex.Devices.Configuration;

namespace Torverex.Devices.Interfaces.Protocols.ENet.Topology
{
	/// <summary>
	/// The device type of the Butler Pro ENet controller (model ButlerPro); LegacyENetControllerTypes.ButlerPro is its instance.
	/// </summary>
	public sealed class eNetControllerProType : SystemDeviceType
	{
		public eNetControllerProType()
			: base("Torverex", null, "Butler Pro", null, "ButlerPro", false, null, null)
		{
		}
	}
}
