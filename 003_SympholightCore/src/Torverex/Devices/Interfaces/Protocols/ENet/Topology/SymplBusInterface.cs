using System;
using Torverex.Devices.Configuration;
using Torverex.Devices.Configuration.Attributes;

namespace Torverex.Devices.Interfaces.Protocols.ENet.Topology
{
	/// <summary>
	/// The Sympl bus port of a Sympl node, by which it is chained to other nodes.
	/// </summary>
	public static class SymplBusInterface
	{
		/// <summary>
		/// The unique ID of the Sympl node the show device stands for.
		/// </summary>
		public static readonly AttributeDescriptor<Guid> AttributeUniqueId = new AttributeDescriptor<Guid>("UniqueId", Guid.Empty);

		public static readonly BusInterfaceType Type = new BusInterfaceType(nameof(SymplBusInterface), AttributeUniqueId);
	}
}
