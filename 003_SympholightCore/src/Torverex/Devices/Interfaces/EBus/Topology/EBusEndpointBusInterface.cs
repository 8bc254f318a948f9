using Torverex.Devices.Configuration;
using Torverex.Devices.Configuration.Attributes;

namespace Torverex.Devices.Interfaces.EBus.Topology
{
    /// <summary>
    /// The eBus connection of an endpoint on an eBus line (a Glasstouch panel); Uid is the
    /// identifier of the live endpoint the show device stands for.
    /// </summary>
    public static class EBusEndpointBusInterface
    {
        // The attributes are made before the type that lists them.
        public static readonly AttributeDescriptor<string> AttributeUid = new AttributeDescriptor<string>("Uid", string.Empty);

        public static readonly BusInterfaceType Type = new BusInterfaceType(nameof(EBusEndpointBusInterface), AttributeUid);
    }
}
