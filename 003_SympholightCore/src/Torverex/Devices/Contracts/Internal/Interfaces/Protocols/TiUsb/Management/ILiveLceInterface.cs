using Torverex.Devices.Contracts.Internal.DeviceManagement;

namespace Torverex.Devices.Contracts.Internal.Interfaces.Protocols.TiUsb.Management
{
	/// <summary>
	/// An LCE controller on USB, known by an identifier of type TIdentifier (its serial number).
	/// </summary>
	public interface ILiveLceInterface<out TIdentifier> : ILiveDevice
	{
		TIdentifier Identifier { get; }
	}
}
