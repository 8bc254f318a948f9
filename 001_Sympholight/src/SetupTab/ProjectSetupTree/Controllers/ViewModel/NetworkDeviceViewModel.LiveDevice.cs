using Torverex.Devices.Contracts.Internal.DeviceManagement;

namespace Sympholight.SetupTab.ProjectSetupTree.Controllers.ViewModel
{
	public partial class NetworkDeviceViewModel
	{
		/// <summary>
		/// Follows the managed device's live counterpart (on activation and on every change of it):
		/// online/available state as the live device reports it, and a web interface for the
		/// ENet2 controllers (legacy, Sympl, Sympholight), which serve one at their address.
		/// </summary>
		protected virtual void UpdateLiveDevice()
		{
			var liveDevice = ManagedDevice?.LiveDevice;
			if (liveDevice == null)
			{
				HasWebInterface = false;
				return;
			}

			IsOnline = ManagedDevice.IsOnline;
			IsAvailable = ManagedDevice.IsAvailable;
			HasWebInterface = liveDevice.DeviceType == LiveDeviceType.ENet2Legacy || liveDevice.DeviceType == LiveDeviceType.ENet2Sympl || liveDevice.DeviceType == LiveDeviceType.ENet2Sympholight;
		}
	}
}
