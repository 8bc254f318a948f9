using Torverex.Devices.Contracts.Internal.Interfaces.Relay;
using Torverex.Fundamentals.DependencyInjection;

namespace Torverex.Devices.Interfaces.Relay
{
	/// <summary>
	/// Keeps the relays of the devices; they are added by the live devices that provide them.
	/// </summary>
	[SingletonService(typeof(IRelayInterfaceRepository))]
	public sealed class RelayInterfaceRepository : FunctionalInterfaceRepository<IRelayInterface>, IRelayInterfaceRepository
	{
		public void Dispose()
		{
			foreach (var functionalInterface in Interfaces)
				Remove(functionalInterface);
		}
	}
}
