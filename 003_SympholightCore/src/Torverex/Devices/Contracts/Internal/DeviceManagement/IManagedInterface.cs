namespace Torverex.Devices.Contracts.Internal.DeviceManagement
{
	/// <summary>
	/// A managed device that is an interface (a controller) to which other devices are attached.
	/// </summary>
	public interface IManagedInterface : IManagedDevice
	{
	}
}
