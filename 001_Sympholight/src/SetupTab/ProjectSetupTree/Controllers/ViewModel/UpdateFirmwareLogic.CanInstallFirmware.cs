using System.Collections.Generic;
using Torverex.Devices.Contracts.Internal.Interfaces.Protocols.ENet.Management;

namespace Sympholight.SetupTab.ProjectSetupTree.Controllers.ViewModel
{
    public partial class UpdateFirmwareLogic
    {
        /// <summary>
        /// Enabled only when at least one device is selected and every selected one is an online
        /// ENet interface that reports a newer firmware.
        /// </summary>
        private static bool CanInstallFirmware(ICollection<NetworkDeviceViewModel> devices)
        {
            foreach (var device in devices)
            {
                if (!device.IsOnline || !(device.ManagedDevice?.LiveDevice is IManagedENetInterface enet) || !enet.IsFirmwareUpdateAvailable(out _, out _))
                    return false;
            }

            return devices.Count > 0;
        }
    }
}
