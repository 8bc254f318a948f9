namespace Torverex.Devices.Contracts.Internal.DeviceManagement
{
	/// <summary>
	/// Follows the devices of the show for the live devices found: a live device outside the show
	/// is matched to the device of the show that bears its name and has no live device yet.
	/// </summary>
	public interface ILiveDevicesShowTopologyObserver
	{
		void Activate();

		void Deactivate();
	}
}
