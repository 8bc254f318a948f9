using Torverex.Devices.Contracts.Internal.Interfaces.AnalogIo;
using Torverex.Fundamentals.DependencyInjection;

namespace Torverex.Devices.Interfaces.AnalogIo
{
	/// <summary>
	/// Keeps the analog inputs and outputs of the devices; they are added by the live devices that provide them.
	/// </summary>
	[SingletonService(typeof(IAnalogIoInterfaceRepository))]
	public sealed class AnalogIoInterfaceRepository : FunctionalInterfaceRepository<IAnalogIoInterface>, IAnalogIoInterfaceRepository
	{
		public void Dispose()
		{
			foreach (var functionalInterface in Interfaces)
				Remove(functionalInterface);
		}
	}
}
