using System.Net.NetworkInformation;
using Torverex.Devices.Configuration;
using Torverex.Devices.Configuration.Attributes;

namespace Torverex.Devices.Interfaces.Protocols.ENet.Topology
{
	/// <summary>
	/// The Ethernet port of a controller, by which the program reaches it (ENet).
	/// </summary>
	public static class EthernetBusInterface
	{
		/// <summary>
		/// The MAC address of the controller the show device stands for.
		/// </summary>
		public static readonly AttributeDescriptor<PhysicalAddress> AttributeMac = new AttributeDescriptor<PhysicalAddress>("Mac", PhysicalAddress.None);

		public static readonly BusInterfaceType Type = new BusInterfaceType(nameof(EthernetBusInterface), AttributeMac);
	}
}
