using System;

namespace Torverex.Devices.Contracts.Internal.Interfaces.Relay
{
	/// <summary>
	/// The relays of the devices of the show whose live device is there.
	/// </summary>
	public interface IRelayInterfaceRepository : IFunctionalInterfaceRepository<IRelayInterface>, IDisposable
	{
	}
}
