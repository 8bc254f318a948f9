using Torverex.Devices.Contracts.Internal.Interfaces.Protocols.ENet.Management;

namespace Sympholight.SetupTab.ProjectSetupTree.Controllers.ViewModel
{
  public sealed partial class ControllerViewModel
  {
    /// <summary>
    /// Follows the live controller: its configuration (address, run level, versions), watched
    /// for changes, and what the controller offers (ENet features and file upload for an ENet
    /// interface).
    /// </summary>
    protected override void UpdateLiveDevice()
    {
      base.UpdateLiveDevice();

      if (_deviceConfiguration != null)
        _deviceConfiguration.Changed -= OnDeviceConfigurationChanged;

      _liveDevice = ManagedDevice.LiveDevice;
      _deviceConfiguration = _liveDevice?.DeviceConfiguration;
      if (_deviceConfiguration != null)
        _deviceConfiguration.Changed += OnDeviceConfigurationChanged;

      AreENetFeaturesAvailable = _liveDevice is IManagedENetInterface;
      IsFileUploadAvailable = _liveDevice is IManagedENetInterface;
      Ip = GetControllersIP();
      UpdateVersionNumbers();
      UpdateControllerState();
    }

    /// <summary>
    /// Asks the live ENet controller whether a newer firmware is available and whether that
    /// update is critical.
    /// </summary>
    private void UpdateVersionNumbers()
    {
      var isCriticalUpdateAvailable = false;
      (_liveDevice as IManagedENetInterface)?.IsFirmwareUpdateAvailable(out isCriticalUpdateAvailable, out _);
      IsCriticalUpdateAvailable = isCriticalUpdateAvailable;
      OnPropertyChanged(nameof(IsFirmwareUpdateAvailable));
    }
  }
}
