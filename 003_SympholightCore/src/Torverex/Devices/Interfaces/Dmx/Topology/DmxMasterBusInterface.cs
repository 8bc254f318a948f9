using Torverex.Devices.Configuration;
using Torverex.Devices.Configuration.Attributes;

namespace Torverex.Devices.Interfaces.Dmx.Topology
{
    /// <summary>
    /// A DMX port of a controller, the master of a DMX line (or, set so, its receiver).
    /// </summary>
    public static class DmxMasterBusInterface
    {
        // The attributes are made before the type that lists them.
        public static readonly AttributeDescriptor<DmxDirection> AttributeDirection = new AttributeDescriptor<DmxDirection>("Direction", DmxDirection.Master);

        public static readonly AttributeDescriptor<bool> AttributeEpix = new AttributeDescriptor<bool>("Epix", false);

        public static readonly AttributeDescriptor<bool> AttributeIsRdmEnabled = new AttributeDescriptor<bool>("IsRdmEnabled", false);

        public static readonly BusInterfaceType Type = new BusInterfaceType(nameof(DmxMasterBusInterface), AttributeDirection, AttributeEpix, AttributeIsRdmEnabled);
    }
}
