using System.Linq;
using Torverex.Devices.Contracts.Internal.Configuration.Types;
using Torverex.Devices.Interfaces.Modbus.Topology;
using Torverex.Devices.Interfaces.Serial.Topology;

namespace Torverex.Devices.Interfaces.Modbus
{
    /// <summary>
    /// The device types the Modbus setup knows: the serial Modbus device, and any type that
    /// carries a Modbus interface (serial, TCP or the generic value setup).
    /// </summary>
    public static class ModbusInterfaceTypes
    {
        public static ISystemDeviceType ModbusSerialType => SerialRs485EndpointTypes.SerialModbusDevice;

        public static bool IsSupportedModbusType(ISystemDeviceType deviceType)
            => deviceType != null && (deviceType == ModbusSerialType || deviceType.BusInterfaces.Any(b =>
                   b.Type.Equals(ModbusBusSerialInterface.Type) || b.Type.Equals(ModbusBusTcpInterface.Type) || b.Type.Equals(ModbusBusGenericInterface.Type)));
    }
}
