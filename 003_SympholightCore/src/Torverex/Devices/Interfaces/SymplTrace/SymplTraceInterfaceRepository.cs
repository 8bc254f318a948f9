using Torverex.Devices.Contracts.Internal.Interfaces.SymplTrace;
using Torverex.Fundamentals.DependencyInjection;

namespace Torverex.Devices.Interfaces.SymplTrace
{
	/// <summary>
	/// Keeps the SymplTrace sensors of the devices; they are added by the live devices that provide them.
	/// </summary>
	[SingletonService(typeof(ISymplTraceInterfaceRepository))]
	public sealed class SymplTraceInterfaceRepository : FunctionalInterfaceRepository<ISymplTraceInterface>, ISymplTraceInterfaceRepository
	{
		public void Dispose()
		{
			foreach (var functionalInterface in Interfaces)
				Remove(functionalInterface);
		}
	}
}
