using Torverex.Devices.Contracts.Internal.DeviceManagement;

namespace Torverex.Devices.Contracts.Internal.Interfaces.SymplTrace
{
	/// <summary>
	/// A SymplTrace controller found on the network, known by an identifier of type TIdentifier
	/// (its mDNS identifier).
	/// </summary>
	public interface ILiveSymplTraceController<out TIdentifier> : ILiveDevice
	{
		TIdentifier Identifier { get; }
	}
}
