using Torverex.Devices.Interfaces;

namespace Torverex.Devices.Contracts.Internal.Interfaces.Modbus
{
	/// <summary>
	/// The Modbus lines on serial ports of a device.
	/// </summary>
	public interface IModbusSerialInterface : IFunctionalInterface
	{
	}
}
