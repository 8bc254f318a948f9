using System;

namespace Torverex.Devices.Contracts.Internal.Interfaces.DigitalInput
{
	/// <summary>
	/// The digital inputs of the devices of the show whose live device is there.
	/// </summary>
	public interface IDigitalInputInterfaceRepository : IFunctionalInterfaceRepository<IDigitalInputInterface>, IDisposable
	{
	}
}
