using Torverex.Devices.Configuration;
using Torverex.Devices.Configuration.Attributes;
using Torverex.Devices.Configuration.Descriptors;
using Torverex.Devices.Contracts.Internal.Configuration.Descriptors;

namespace Torverex.Devices.Interfaces.EBus.Topology
{
    /// <summary>
    /// An eBus line of the system model: the master role is the eBus port of the controller, the
    /// endpoint role the panels on the line.
    /// </summary>
    public static class EBusBus
    {
        // The roles are made before the type that lists them.
        public static readonly BusRoleDescriptor MasterRole = new BusRoleDescriptor("Master", EBusMasterBusInterface.Type);

        public static readonly BusRoleDescriptor EndpointRole = new BusRoleDescriptor("Endpoint", EBusEndpointBusInterface.Type);

        public static readonly BusType Type = new BusType(nameof(EBusBus), new IBusRoleDescriptor[] { MasterRole, EndpointRole }, new AttributeDescriptor[0]);
    }
}
