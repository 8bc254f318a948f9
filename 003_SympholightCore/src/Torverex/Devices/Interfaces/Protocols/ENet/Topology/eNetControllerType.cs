using Torverex.Devices.Configuration;

namespace Torverex.Devices.Interfaces.Protocols.ENet.Topology
{
	/// <summary>
	/// The device type of the Butler Classic ENet controller (model ButlerClassic); LegacyENetControllerTypes.ButlerClassic is its instance.
	/// </summary>
	public sealed class eNetControllerType : SystemDeviceType
	{
		public eNetControllerType()
			: base("Torverex", null, "Butler Classic", null, "ButlerClassic", false, null, null)
		{
		}
	}
}
