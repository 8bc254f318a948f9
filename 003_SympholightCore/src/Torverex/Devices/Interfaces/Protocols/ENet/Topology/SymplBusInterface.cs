using Torverex.Devices.Configuration;

namespace Torverex.Devices.Interfaces.Protocols.ENet.Topology
{
	/// <summary>
	/// The Sympl bus port of a Sympl node, by which it is chained to other nodes.
	/// </summary>
	public static class SymplBusInterface
	{
		public static readonly BusInterfaceType Type = new BusInterfaceType(nameof(SymplBusInterface));
	}
}
