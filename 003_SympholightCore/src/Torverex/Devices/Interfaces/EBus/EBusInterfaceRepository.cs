using Torverex.Devices.Contracts.Internal.Interfaces.EBus;
using Torverex.Fundamentals.DependencyInjection;

namespace Torverex.Devices.Interfaces.EBus
{
	/// <summary>
	/// Keeps the EBus line of the devices; they are added by the live devices that provide them.
	/// </summary>
	[SingletonService(typeof(IEBusInterfaceRepository))]
	public sealed class EBusInterfaceRepository : FunctionalInterfaceRepository<IEBusInterface>, IEBusInterfaceRepository
	{
		public void Dispose()
		{
			foreach (var functionalInterface in Interfaces)
				Remove(functionalInterface);
		}
	}
}
