using System;

namespace Torverex.Devices.Contracts.Internal.Interfaces.Serial
{
	/// <summary>
	/// The serial (RS-232/RS-485) ports of the devices of the show whose live device is there.
	/// </summary>
	public interface ISerialInterfaceRepository : IFunctionalInterfaceRepository<ISerialInterface>, IDisposable
	{
		/// <summary>
		/// Starts following the device manager.
		/// </summary>
		void Initialize();
	}
}
