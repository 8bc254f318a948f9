using Torverex.Devices.Interfaces;

namespace Torverex.Devices.Contracts.Internal.Interfaces.EBus
{
	/// <summary>
	/// The EBus line of a device.
	/// </summary>
	public interface IEBusInterface : IFunctionalInterface
	{
	}
}
