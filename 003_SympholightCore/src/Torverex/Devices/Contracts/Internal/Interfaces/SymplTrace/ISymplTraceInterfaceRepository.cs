using System;

namespace Torverex.Devices.Contracts.Internal.Interfaces.SymplTrace
{
	/// <summary>
	/// The SymplTrace sensors of the devices of the show whose live device is there.
	/// </summary>
	public interface ISymplTraceInterfaceRepository : IFunctionalInterfaceRepository<ISymplTraceInterface>, IDisposable
	{
	}
}
