using Torverex.Devices.Interfaces;

namespace Torverex.Devices.Contracts.Internal.Interfaces.Modbus
{
	/// <summary>
	/// The Modbus TCP connections of a device.
	/// </summary>
	public interface IModbusTcpInterface : IFunctionalInterface
	{
	}
}
