using Torverex.Devices.Configuration;

namespace Torverex.Devices.Interfaces.Protocols.ENet.Topology
{
	/// <summary>
	/// The device type of the Butler XT ENet controller (model ButlerXt); LegacyENetControllerTypes.ButlerXt is its instance.
	/// </summary>
	public sealed class eNetControllerXtType : SystemDeviceType
	{
		public eNetControllerXtType()
			: base("Torverex", null, "Butler XT", null, "ButlerXt", false, null, null)
		{
		}
	}
}
