using System;

namespace Torverex.Devices.Contracts.Internal.Interfaces.Modbus
{
	/// <summary>
	/// The Modbus lines on serial ports of the devices of the show whose live device is there.
	/// </summary>
	public interface IModbusSerialInterfaceRepository : IFunctionalInterfaceRepository<IModbusSerialInterface>, IDisposable
	{
	}
}
