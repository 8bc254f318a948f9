using Torverex.Devices.Interfaces;

namespace Torverex.Devices.Contracts.Internal.Interfaces.Relay
{
	/// <summary>
	/// The relays of a device.
	/// </summary>
	public interface IRelayInterface : IFunctionalInterface
	{
	}
}
