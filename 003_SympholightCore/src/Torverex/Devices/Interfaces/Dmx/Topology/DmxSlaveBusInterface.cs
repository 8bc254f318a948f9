using Torverex.Devices.Configuration;
using Torverex.Devices.Configuration.Attributes;

namespace Torverex.Devices.Interfaces.Dmx.Topology
{
    /// <summary>
    /// The DMX input of a fixture, a slave on a DMX line: it takes Footprint channels from
    /// StartAddress on.
    /// </summary>
    public static class DmxSlaveBusInterface
    {
        // The attributes are made before the type that lists them.
        public static readonly AttributeDescriptor<int> AttributeStartAddress = new AttributeDescriptor<int>("StartAddress", 1);

        public static readonly AttributeDescriptor<int> Footprint = new AttributeDescriptor<int>("Footprint", 0);

        public static readonly BusInterfaceType Type = new BusInterfaceType(nameof(DmxSlaveBusInterface), AttributeStartAddress, Footprint);
    }
}
