using Torverex.Devices.Contracts.Internal.Interfaces.DigitalInput;
using Torverex.Fundamentals.DependencyInjection;

namespace Torverex.Devices.Interfaces.DigitalInput
{
	/// <summary>
	/// Keeps the digital inputs of the devices; they are added by the live devices that provide them.
	/// </summary>
	[SingletonService(typeof(IDigitalInputInterfaceRepository))]
	public sealed class DigitalInputInterfaceRepository : FunctionalInterfaceRepository<IDigitalInputInterface>, IDigitalInputInterfaceRepository
	{
		public void Dispose()
		{
			foreach (var functionalInterface in Interfaces)
				Remove(functionalInterface);
		}
	}
}
