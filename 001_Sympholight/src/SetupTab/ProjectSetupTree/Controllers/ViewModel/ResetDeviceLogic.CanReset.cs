using System.Collections.Generic;
using Torverex.Devices.Contracts.Internal.Interfaces.Protocols.ENet.Management;
using Torverex.Devices.Interfaces.SymplTrace;

namespace Sympholight.SetupTab.ProjectSetupTree.Controllers.ViewModel
{
    public partial class ResetDeviceLogic
    {
        /// <summary>
        /// Enabled only when at least one device is selected and every selected one is online and
        /// can be reset: a SymplTrace master or an ENet interface (as Reset tells them apart).
        /// </summary>
        private static bool CanReset(ICollection<NetworkDeviceViewModel> devices)
        {
            foreach (var device in devices)
            {
                var liveDevice = device.ManagedDevice?.LiveDevice;
                if (!device.IsOnline || !(liveDevice is IManagedSymplTraceMasterDevice || liveDevice is IManagedENetInterface))
                    return false;
            }

            return devices.Count > 0;
        }
    }
}
