using Torverex.Devices.Configuration;
using Torverex.Devices.Configuration.Attributes;

namespace Torverex.Devices.Interfaces.Modbus.Topology
{
    /// <summary>
    /// A Modbus slave reached over TCP: its IP address (as text) and port (502, the Modbus TCP
    /// port, unless set otherwise).
    /// </summary>
    public static class ModbusBusTcpInterface
    {
        // The attributes are made before the type that lists them.
        public static readonly AttributeDescriptor<string> AttributeIp = new AttributeDescriptor<string>("Ip", string.Empty);

        public static readonly AttributeDescriptor<int> AttributePort = new AttributeDescriptor<int>("Port", 502);

        public static readonly BusInterfaceType Type = new BusInterfaceType(nameof(ModbusBusTcpInterface), AttributeIp, AttributePort);
    }
}
