using Torverex.Devices.Contracts.Internal.Configuration;

namespace Torverex.Devices.DeviceManagement
{
	/// <summary>
	/// A live device that is told by the device manager which system device it was matched to.
	/// </summary>
	internal interface ISystemDeviceAssignment
	{
		void AssignSystemDevice(ISystemDevice systemDevice);

		void RemoveSystemDevice();
	}
}
