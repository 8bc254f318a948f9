using Torverex.Devices.Configuration;
using Torverex.Devices.Configuration.Attributes;

namespace Torverex.Devices.Interfaces.Relay.Topology
{
    /// <summary>
    /// The relay outputs of a controller. While InitializeOnLoad is set, each relay takes its
    /// "DefaultByLoad(n)" state when the show is loaded.
    /// </summary>
    public static class RelayBusInterface
    {
        // The attributes are made before the type that lists them.
        public static readonly AttributeDescriptor<bool> AttributeInitializeOnLoad = new AttributeDescriptor<bool>("InitializeOnLoad", false);

        public static readonly BusInterfaceType Type = new BusInterfaceType(nameof(RelayBusInterface), AttributeInitializeOnLoad);
    }
}
