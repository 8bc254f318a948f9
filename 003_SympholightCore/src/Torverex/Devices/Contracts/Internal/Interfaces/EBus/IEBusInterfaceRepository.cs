using System;

namespace Torverex.Devices.Contracts.Internal.Interfaces.EBus
{
	/// <summary>
	/// The EBus line of the devices of the show whose live device is there.
	/// </summary>
	public interface IEBusInterfaceRepository : IFunctionalInterfaceRepository<IEBusInterface>, IDisposable
	{
	}
}
