using Torverex.Devices.Configuration;

namespace Torverex.Devices.Interfaces.Protocols.ENet.Topology
{
	/// <summary>
	/// The Ethernet port of a controller, by which the program reaches it (ENet).
	/// </summary>
	public static class EthernetBusInterface
	{
		public static readonly BusInterfaceType Type = new BusInterfaceType(nameof(EthernetBusInterface));
	}
}
