using Torverex.Devices.Contracts.Internal.DeviceManagement;

namespace Torverex.Devices.Contracts.Internal.Interfaces.Serial
{
	/// <summary>
	/// A live device on an RS-485 line: it is reached through the serial interface of the
	/// controller that drives the line; null while the line has none.
	/// </summary>
	public interface ILiveSerialRs485BusEndpoint : ILiveDevice
	{
		ISerialInterface SerialInterface { get; set; }
	}
}
