using Torverex.Devices.Configuration;
using Torverex.Devices.Configuration.Attributes;

namespace Torverex.Devices.Interfaces.Protocols.MDns.Topology
{
    /// <summary>
    /// The network interface of a device found by mDNS: its identifier names the live device the
    /// show device stands for.
    /// </summary>
    public static class MDnsDiscoverableBusInterface
    {
        // The attributes are made before the type that lists them.
        public static readonly AttributeDescriptor<string> AttributeIdentifier = new AttributeDescriptor<string>("Identifier", string.Empty);

        public static readonly BusInterfaceType Type = new BusInterfaceType(nameof(MDnsDiscoverableBusInterface), AttributeIdentifier);
    }
}
