using System;

namespace Torverex.Devices.Contracts.Internal.Interfaces.AnalogIo
{
	/// <summary>
	/// The analog inputs and outputs of the devices of the show whose live device is there.
	/// </summary>
	public interface IAnalogIoInterfaceRepository : IFunctionalInterfaceRepository<IAnalogIoInterface>, IDisposable
	{
	}
}
