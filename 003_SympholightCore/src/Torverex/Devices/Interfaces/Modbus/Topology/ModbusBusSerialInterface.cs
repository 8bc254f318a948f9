using Torverex.Devices.Configuration;
using Torverex.Devices.Configuration.Attributes;

namespace Torverex.Devices.Interfaces.Modbus.Topology
{
    /// <summary>
    /// The Modbus side of a serial Modbus device: its slave address on the RS-485 line.
    /// </summary>
    public static class ModbusBusSerialInterface
    {
        // The attributes are made before the type that lists them.

        /// <summary>
        /// The Modbus slave address (1 to 247).
        /// </summary>
        public static readonly AttributeDescriptor<byte> AttributeBusId = new AttributeDescriptor<byte>("BusId", 1);

        public static readonly BusInterfaceType Type = new BusInterfaceType(nameof(ModbusBusSerialInterface), AttributeBusId);
    }
}
