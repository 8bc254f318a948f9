using Torverex.Devices.Contracts.Internal.DeviceManagement;

namespace Torverex.Devices.Interfaces.SymplTrace
{
    /// <summary>
    /// A SymplTrace master (controller) that can be managed from the device tree: restarted, or
    /// reset to its factory defaults.
    /// </summary>
    public interface IManagedSymplTraceMasterDevice : ILiveDevice
    {
        void RestartDevice();

        void ResetToDefaults();
    }
}
