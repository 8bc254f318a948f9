using Torverex.Devices.Configuration;
using Torverex.Devices.Configuration.Descriptors;
using Torverex.Devices.Interfaces.Modbus.Topology;

namespace Torverex.Devices.Interfaces.Serial.Topology
{
    /// <summary>
    /// The system device types of the devices on an RS-485 line.
    /// </summary>
    public static class SerialRs485EndpointTypes
    {
        /// <summary>
        /// A Modbus RTU slave: its connection to the line, its slave address and its Modbus
        /// configuration.
        /// </summary>
        public static readonly SystemDeviceType SerialModbusDevice = new SystemDeviceType("Torverex", null, "Modbus Device", null, nameof(SerialModbusDevice), false,
            new object[]
            {
                new BusInterfaceDescriptor("RS-485", SerialRs485EndpointBusInterface.Type),
                new BusInterfaceDescriptor("Modbus RTU", ModbusBusSerialInterface.Type),
                new BusInterfaceDescriptor("Modbus", ModbusBusGenericInterface.Type)
            }, null);
    }
}
