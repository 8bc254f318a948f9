using Torverex.Modbus.Configs;
using Torverex.Modbus.Devices;

namespace Torverex.Modbus
{
	/// <summary>
	/// Reads and writes the values of Modbus devices, each after the device config it names.
	/// </summary>
	public interface IModbusManager
	{
		ModbusFactory Factory { get; }

		DeviceConfigs DeviceConfigs { get; }

		ModbusDevices ModbusDevices { get; }

		void SetAllDevicesIsActive(bool isActive);
	}
}
