using System;

namespace Torverex.Devices.Contracts.Internal.Interfaces.Dmx
{
	/// <summary>
	/// The DMX interfaces of the devices of the show whose live device is there.
	/// </summary>
	public interface IDmxInterfaceRepository : IFunctionalInterfaceRepository<IDmxInterface>, IDisposable
	{
		/// <summary>
		/// Starts following the device manager.
		/// </summary>
		void Initialize();
	}
}
