using Torverex.Devices.Configuration;

namespace Torverex.Devices.Interfaces.Protocols.ENet.Topology
{
	/// <summary>
	/// The device type of the Butler Pro ePix ENet controller (model ButlerProepix); LegacyENetControllerTypes.ButlerProepix is its instance.
	/// </summary>
	public sealed class eNetControllerProEpixType : SystemDeviceType
	{
		public eNetControllerProEpixType()
			: base("Torverex", null, "Butler Pro ePix", null, "ButlerProepix", false, null, null)
		{
		}
	}
}
