using Torverex.Devices.Contracts.Internal.Interfaces.Modbus;
using Torverex.Fundamentals.DependencyInjection;

namespace Torverex.Devices.Interfaces.Modbus
{
	/// <summary>
	/// Keeps the Modbus TCP connections of the devices; they are added by the live devices that provide them.
	/// </summary>
	[SingletonService(typeof(IModbusTcpInterfaceRepository))]
	public sealed class ModbusTcpInterfaceRepository : FunctionalInterfaceRepository<IModbusTcpInterface>, IModbusTcpInterfaceRepository
	{
		public void Dispose()
		{
			foreach (var functionalInterface in Interfaces)
				Remove(functionalInterface);
		}
	}
}
