using Torverex.Devices.Contracts.Internal.Configuration;
using Torverex.Devices.Contracts.Internal.DeviceManagement;

namespace Torverex.Devices.Interfaces
{
	/// <summary>
	/// A function (DMX, digital inputs, ...) of a device of the show, provided by the live device
	/// matched to it.
	/// </summary>
	public interface IFunctionalInterface
	{
		ISystemDevice Device { get; }

		ILiveDevice LiveInterface { get; }
	}
}
