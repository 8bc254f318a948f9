using Torverex.Devices.Configuration;
using Torverex.Devices.Configuration.Attributes;
using Torverex.Devices.Configuration.Descriptors;
using Torverex.Devices.Contracts.Internal.Configuration.Descriptors;

namespace Torverex.Devices.Interfaces.Serial.Topology
{
    /// <summary>
    /// An RS-485 line of the system model: the master role is the serial port of the controller,
    /// the endpoint role the devices on the line.
    /// </summary>
    public static class SerialRs485Bus
    {
        // The roles are made before the type that lists them.
        public static readonly BusRoleDescriptor MasterRole = new BusRoleDescriptor("Master");

        public static readonly BusRoleDescriptor EndpointRole = new BusRoleDescriptor("Endpoint");

        public static readonly BusType Type = new BusType(nameof(SerialRs485Bus), new IBusRoleDescriptor[] { MasterRole, EndpointRole }, new AttributeDescriptor[0]);
    }
}
