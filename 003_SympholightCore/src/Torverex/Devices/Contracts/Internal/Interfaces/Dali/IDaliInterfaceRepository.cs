using System;

namespace Torverex.Devices.Contracts.Internal.Interfaces.Dali
{
	/// <summary>
	/// The DALI lines of the devices of the show whose live device is there.
	/// </summary>
	public interface IDaliInterfaceRepository : IFunctionalInterfaceRepository<IDaliInterface>, IDisposable
	{
		/// <summary>
		/// Starts following the device manager.
		/// </summary>
		void Initialize();
	}
}
