using Torverex.Devices.Configuration;
using Torverex.Devices.Configuration.Attributes;
using Torverex.Devices.Configuration.Descriptors;
using Torverex.Devices.Contracts.Internal.Configuration.Descriptors;

namespace Torverex.Devices.Interfaces.SymplTrace.Topology
{
    /// <summary>
    /// The line between a controller and its SymplTrace sensor boxes: the master role is the
    /// controller's port, the slave role the sensor box, whose Identifier is the identifier of the
    /// live sensor box the show device stands for.
    /// </summary>
    public static class SymplTraceSensorBus
    {
        // The attributes, interface types and roles are made before the type that lists them.
        public static readonly AttributeDescriptor<string> AttributeIdentifier = new AttributeDescriptor<string>("Identifier", string.Empty);

        public static readonly BusInterfaceType MasterBusInterfaceType = new BusInterfaceType("SymplTraceSensorMasterBusInterface");

        public static readonly BusInterfaceType SlaveBusInterfaceType = new BusInterfaceType("SymplTraceSensorSlaveBusInterface", AttributeIdentifier);

        public static readonly BusRoleDescriptor MasterRole = new BusRoleDescriptor("Master", MasterBusInterfaceType);

        public static readonly BusRoleDescriptor SlaveRole = new BusRoleDescriptor("Slave", SlaveBusInterfaceType);

        public static readonly BusType Type = new BusType(nameof(SymplTraceSensorBus), new IBusRoleDescriptor[] { MasterRole, SlaveRole }, new AttributeDescriptor[0]);
    }
}
