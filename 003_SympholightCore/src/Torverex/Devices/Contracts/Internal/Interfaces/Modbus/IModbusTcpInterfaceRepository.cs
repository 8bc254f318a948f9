using System;

namespace Torverex.Devices.Contracts.Internal.Interfaces.Modbus
{
	/// <summary>
	/// The Modbus TCP connections of the devices of the show whose live device is there.
	/// </summary>
	public interface IModbusTcpInterfaceRepository : IFunctionalInterfaceRepository<IModbusTcpInterface>, IDisposable
	{
	}
}
