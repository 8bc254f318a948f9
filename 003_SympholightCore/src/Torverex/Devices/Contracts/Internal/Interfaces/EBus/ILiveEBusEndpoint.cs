using Torverex.Devices.Contracts.Internal.DeviceManagement;

namespace Torverex.Devices.Contracts.Internal.Interfaces.EBus
{
	/// <summary>
	/// An eBUS endpoint seen live behind a controller, known by its uid.
	/// </summary>
	public interface ILiveEBusEndpoint : ILiveDevice
	{
		string Identifier { get; }
	}
}
