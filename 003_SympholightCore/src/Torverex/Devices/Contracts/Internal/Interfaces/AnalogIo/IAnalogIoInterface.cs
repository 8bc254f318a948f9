using Torverex.Devices.Interfaces;

namespace Torverex.Devices.Contracts.Internal.Interfaces.AnalogIo
{
	/// <summary>
	/// The analog inputs and outputs of a device.
	/// </summary>
	public interface IAnalogIoInterface : IFunctionalInterface
	{
	}
}
