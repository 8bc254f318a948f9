using Torverex.Devices.Interfaces;

namespace Torverex.Devices.Contracts.Internal.Interfaces.SymplTrace
{
	/// <summary>
	/// The SymplTrace sensors of a device.
	/// </summary>
	public interface ISymplTraceInterface : IFunctionalInterface
	{
	}
}
