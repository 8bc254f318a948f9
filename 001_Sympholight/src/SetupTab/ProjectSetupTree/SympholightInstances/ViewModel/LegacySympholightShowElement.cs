/*
 * Tree element for a legacy Sympholight device that is reached through a live ENet2 interface. The
 * constructor builds a fixed model-info string from the device's software version. It then
 * subscribes to the device's name-change and notification events and to the manager's
 * license-sharing event. Each of these handlers posts its work to the WPF dispatcher, so
 * property-change notifications are raised on the UI thread. Cleanup removes all three
 * subscriptions. The CanExecute overrides decide which inherited commands are available for this
 * kind of device.
 */
using System;
using SympholightCore.ENet.Management;
using System.Windows;
using Torverex.Contracts.Internal.Common;
using Torverex.Contracts.Internal.Devices;
using Torverex.Devices.Contracts.Internal.Enet.Protocol;
using Torverex.Base.Utils;
using Torverex.Devices.Contracts.Internal.DeviceManagement;
using Torverex.Devices.Contracts.Internal.Interfaces.Protocols.ENet.Management;
using Torverex.Devices.Contracts.Internal.Interfaces.RemoteControl;
using Torverex.Devices.ENet.Management;
using Torverex.Devices.Interfaces.Protocols.ENet.Management;

namespace Sympholight.SetupTab.ProjectSetupTree.SympholightInstances.ViewModel
{
    public sealed class LegacySympholightShowElement : SympholightShowElementBase
    {
        private readonly RemoteInstanceManager _remoteInstanceManager;
        private Boolean _isSharingLicense;
        private readonly ILiveENet2InterfaceSympholight _liveDevice;
        private readonly String _modelInfo;

        public LegacySympholightShowElement(ILiveENet2InterfaceSympholight liveDevice, RemoteInstanceManager remoteInstanceManager,
            SympholightInstanceControlViewModel parentVm) : base(parentVm)
        {
            _remoteInstanceManager = remoteInstanceManager;
            _liveDevice = liveDevice;

            // Without a device configuration, ModelInfo stays an empty string.
            var deviceConfiguration = liveDevice.DeviceConfiguration;
            if (deviceConfiguration != null)
            {
                var version = deviceConfiguration.GetPropertyValue(ENet2DeviceConfigurationLegacy.SoftwareVersionProperty);
                // With Major 2 and Minor 3, the text starts with "v2.3" and is followed by the
                // full version in parentheses.
                _modelInfo = $"v{version.Major}.{version.Minor} ({version})";
            }
            else
            {
                _modelInfo = string.Empty;
            }

            // device name changed
            liveDevice.DeviceNameChanged += OnDeviceNameChanged;

            // device options changed
            liveDevice.DeviceNotificationOccurred += OnLiveDeviceNotificationOccurred;

            // monitor license sharing status
            remoteInstanceManager.ShareLicenseChanged += OnShareLicenseChanged;
        }

        public override ILiveDevice LiveDevice => _liveDevice;

        public override string Name
        {
            // The name always comes from the live device, and the setter discards any value
            // assigned to it.
            get => LiveDevice.Name;
            set
            {
            }
        }

        public String ModelInfo => _modelInfo;

        public Boolean IsSharingLicense
        {
            get => _isSharingLicense;
            set
            {
                _isSharingLicense = value;
                OnPropertyChanged(nameof(IsSharingLicense));
            }
        }

        protected override Boolean CanExecuteOpenRemoteControlCmd(Object obj) => true;

        /// <summary>
        /// Uploading needs both the device's IP address and its configuration server port in the
        /// configuration.
        /// </summary>
        protected override Boolean CanExecuteUploadShowCmd(Object obj) =>
            LiveDevice?.DeviceConfiguration != null &&
            LiveDevice.DeviceConfiguration.HasProperty(ENet2DeviceConfigurationSympholight.IpAddressProperty) &&
            LiveDevice.DeviceConfiguration.HasProperty(ENet2DeviceConfigurationSympholight.ConfigurationServerPortProperty);

        protected override Boolean CanExecuteUnloadShowCmd(Object obj) => LiveDevice != null;

        protected override Boolean CanExecuteMuteCmd(Object obj) => true;

        protected override Boolean CanExecuteRestartCmd(Object obj) => LiveDevice != null;

        protected override Boolean CanExecuteUpdateCmd(Object obj) => LiveDevice != null;

        protected override Boolean CanExecuteResetToDefaultCmd(Object obj) => LiveDevice != null;

        protected override Boolean CanExecuteDownloadLogFilesCmd(Object obj) => true;

        protected override Boolean CanExecuteConfigureNetworkCmd(object? obj) => LiveDevice != null;

        protected override Boolean CanExecuteOpenSwaggerCmd(object? obj) => true;

        protected override Boolean CanExecuteOpenSchedulerCmd(object? obj) => true;

        /// <summary>
        /// Must be called when the element is removed; otherwise the live device and the remote
        /// instance manager still reference it through these handlers.
        /// </summary>
        public override void Cleanup()
        {
            _remoteInstanceManager.ShareLicenseChanged -= OnShareLicenseChanged;
            _liveDevice.DeviceNameChanged -= OnDeviceNameChanged;
            _liveDevice.DeviceNotificationOccurred -= OnLiveDeviceNotificationOccurred;
        }

        private void OnDeviceNameChanged(Object? sender, ValueChangedEventArgs<String?> e)
        {
            // The device event may arrive off the UI thread, so the Name change notification is
            // posted to the dispatcher asynchronously.
            Application.Current.Dispatcher.BeginInvoke(new Action(OnUpdated));
        }

        private void OnLiveDeviceNotificationOccurred(object? sender, EventArgs e)
        {
            Application.Current.Dispatcher.BeginInvoke(new Action(OnDeviceNotificationOccurred));
        }

        private void OnShareLicenseChanged(Object? sender, ValueEventArgs<IRemoteControlClient> e)
        {
            // Reacts only when the reporting client handles this device; the as cast passes null
            // when the live device is not that concrete type.
            if (e.Value.IsResponsibleFor(LiveDevice as Torverex.Devices.DeviceManagement.LiveDevice))
            {
                // Skips the update when no Application exists; the sharing flag is read when the
                // queued action runs, not when the event arrives.
                Application.Current?.Dispatcher.BeginInvoke(new Action(() => IsSharingLicense = e.Value.IsCurrentlySharingLicense));
            }
        }

        private void OnUpdated()
        {
            OnPropertyChanged(nameof(Name));
        }
    }
}
