using Torverex.Devices.Contracts.Internal.Interfaces.Modbus;
using Torverex.Fundamentals.DependencyInjection;

namespace Torverex.Devices.Interfaces.Modbus
{
	/// <summary>
	/// Keeps the Modbus lines on serial ports of the devices; they are added by the live devices that provide them.
	/// </summary>
	[SingletonService(typeof(IModbusSerialInterfaceRepository))]
	public sealed class ModbusSerialInterfaceRepository : FunctionalInterfaceRepository<IModbusSerialInterface>, IModbusSerialInterfaceRepository
	{
		public void Dispose()
		{
			foreach (var functionalInterface in Interfaces)
				Remove(functionalInterface);
		}
	}
}
