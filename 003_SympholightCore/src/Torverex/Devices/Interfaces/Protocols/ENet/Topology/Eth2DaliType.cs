using Torverex.Devices.Configuration;

namespace Torverex.Devices.Interfaces.Protocols.ENet.Topology
{
	/// <summary>
	/// The device type of the Eth2Dali ENet controller (model Eth2Dali); LegacyENetControllerTypes.Eth2Dali is its instance.
	/// </summary>
	public sealed class Eth2DaliType : SystemDeviceType
	{
		public Eth2DaliType()
			: base("Torverex", null, "Eth2Dali", null, "Eth2Dali", false, null, null)
		{
		}
	}
}
