/*
 * Presents one live Sympholight device as an element in the setup tree and decides which device
 * commands are enabled for it. The constructor subscribes to the device's name, notification,
 * availability and status events and to the remote instance manager's license-sharing event, and
 * Cleanup removes exactly those subscriptions. Most handlers queue work on the UI dispatcher and
 * raise property change notifications. The status handler instead maps pattern counts to a
 * SympholightDeviceStatus. The can-execute overrides gate commands by comparing the device's
 * software version with fixed thresholds, or by requiring an exact Torverex4260 hardware base.
 */
using Torverex.Contracts.Internal;
using SympholightCore.ENet.Management;
using Torverex.Contracts.Internal.Common;
using Torverex.Contracts.Internal.Devices;
using Torverex.Base.Utils;
using Torverex.Devices.Contracts.Internal.DeviceManagement;
using Torverex.Devices.Contracts.Internal.Enet.Protocol;
using Torverex.Devices.Contracts.Internal.Interfaces.Protocols.ENet.Management;
using Torverex.Devices.Contracts.Internal.Interfaces.RemoteControl;
using Torverex.Devices.DeviceManagement;
using Torverex.Devices.ENet.Management;
using Torverex.Devices.ENet.Protocol;
using Torverex.Devices.Interfaces.Protocols.ENet.Management;
using Sympholight.Common.Commands;
using Sympholight.MessageBoxThemed;
using Sympholight.SetupTab.ProjectSetupTree.SympholightInstances.View;
using System;
using System.Windows;
using System.Windows.Input;

#pragma warning disable CS1591

namespace Sympholight.SetupTab.ProjectSetupTree.SympholightInstances.ViewModel
{
    public sealed class SympholightShowElement : SympholightShowElementBase
    {
        #region Fields

        /// <summary>
        /// Source of ShareLicenseChanged, kept so Cleanup can unsubscribe from the same manager.
        /// </summary>
        readonly IRemoteInstanceManager _remoteInstanceManager;

        /// <summary>
        /// Mirrors the remote control client's IsCurrentlySharingLicense and is written only from
        /// the action that remoteInstanceManager_ShareLicenseChanged queues on the dispatcher.
        /// </summary>
        bool _isSharingLicense;

        SympholightDeviceStatus _status;

        /// <summary>
        /// Never null after construction. It backs LiveDevice, Name, IsOnline and IsAvailable, and
        /// IsOnline and IsAvailable dereference it without a check.
        /// </summary>
        readonly ILiveENet2InterfaceSympholight _sympholightInstance;

        #endregion

        #region Constructor / Destructor

        public SympholightShowElement(
            ILiveENet2InterfaceSympholight sympholightInstance,
            IRemoteInstanceManager remoteInstanceManager,
            SympholightInstanceControlViewModel parentVm)
            : base(parentVm)
        {
            _remoteInstanceManager = remoteInstanceManager;

            // Rejecting a null device up front lets the members below use the field without
            // further null checks.
            if (sympholightInstance == null)
            {
                throw new ArgumentNullException(nameof(sympholightInstance));
            }

            _sympholightInstance = sympholightInstance;

            // Each of these four subscriptions, and the manager subscription below, has a matching
            // removal in Cleanup. An event added here needs a removal there, or the device keeps a
            // reference to this element.
            _sympholightInstance.DeviceNameChanged += sympholightInstance_DeviceNameChanged;
            _sympholightInstance.DeviceNotificationOccurred += sympholightInstance_OnDeviceNotificationOccurred;
            _sympholightInstance.IsAvailableChanged += sympholightInstance_IsAvailableChanged;
            _sympholightInstance.DeviceStatusChanged += sympholightInstance_DeviceStatusChanged;

            remoteInstanceManager.ShareLicenseChanged += remoteInstanceManager_ShareLicenseChanged;

            // Share-license has no can-execute predicate, so it stays enabled. The toggled state
            // comes back through ShareLicenseChanged rather than from the call.
            ShareLicenseCmd = new RelayCommand(ExecuteShareLicense);
        }

        #endregion

        #region Properties

        public ICommand ShareLicenseCmd { get; }

        public static bool SympholightLinkMode { get; set; }

        public ILiveENet2InterfaceSympholight SympholightInstance => _sympholightInstance;

        /// <summary>
        /// Satisfies the base class, which reads the device configuration through this for IP
        /// addresses and command gating.
        /// </summary>
        public override ILiveDevice LiveDevice => SympholightInstance;

        /// <summary>
        /// Empty until the configuration reports a software version. Otherwise it shows major.minor
        /// plus the full version in parentheses: a 2.30.7 device gives Model Sympholight 2.30
        /// followed by that version's own string form.
        /// </summary>
        public string ModelInfo => SoftwareVersion == null
            ? string.Empty
            : $"Model Sympholight {SoftwareVersion.Major}.{SoftwareVersion.Minor} ({SoftwareVersion})";

        /// <summary>
        /// The null-conditional chain yields a null int when the device or its configuration is
        /// missing, and the lifted &gt;= then gives false. Example: 2.29.1 compared with 2.29.0 is
        /// positive, so muting is supported, while 2.28.9 is not.
        /// </summary>
        public bool SupportsRemoteMuting
        {
            get
            {
                if (LiveDevice != null)
                {
                    var device = SympholightInstance;
                    return
                        (device?.DeviceConfiguration?.GetPropertyValue(
                             ENet2DeviceConfigurationSympholight.SoftwareVersionProperty).CompareTo(
                             new VersionNo(2, 29, 0)) >= 0)
                        == true;
                }
                return false;
            }
        }

        /// <summary>
        /// Same gate with a threshold of 2.29.3, so a 2.29.2 device returns false.
        /// </summary>
        public bool SupportsOpenSwagger
        {
            get
            {
                if (LiveDevice != null)
                {
                    var device = SympholightInstance;
                    return
                        (device?.DeviceConfiguration?.GetPropertyValue(
                             ENet2DeviceConfigurationSympholight.SoftwareVersionProperty).CompareTo(
                             new VersionNo(2, 29, 3)) >= 0)
                        == true;
                }
                return false;
            }
        }

        /// <summary>
        /// Same gate with a threshold of 2.30.4. Taken together, a 2.30.5 device supports muting,
        /// Swagger and the scheduler but not remote unload.
        /// </summary>
        public bool SupportsOpenScheduler
        {
            get
            {
                if (LiveDevice != null)
                {
                    var device = SympholightInstance;
                    return
                        (device?.DeviceConfiguration?.GetPropertyValue(
                             ENet2DeviceConfigurationSympholight.SoftwareVersionProperty).CompareTo(
                             new VersionNo(2, 30, 4)) >= 0)
                        == true;
                }
                return false;
            }
        }

        public bool SupportsRemoteShowUnload
        {
            get
            {
                if (LiveDevice != null)
                {
                    var device = SympholightInstance;
                    // Same null-to-false pattern; the threshold is 2.30.7. Unload additionally
                    // requires the Torverex4260 hardware base.
                    return
                        (device?.DeviceConfiguration?.GetPropertyValue(
                             ENet2DeviceConfigurationSympholight.SoftwareVersionProperty).CompareTo(
                             new VersionNo(2, 30, 7)) >= 0)
                        == true;
                }
                return false;
            }
        }

        /// <summary>
        /// True when the connected device runs an older version than the locally discovered device
        /// it maps to. For example, device 2.29.3 against local 2.30.7 compares negative, so an
        /// update is offered.
        /// </summary>
        public bool IsUpdateAvailable
        {
            get
            {
                var deviceConfiguration = SympholightInstance?.DeviceConfiguration;
                // The explicit cast requires the instance to implement IManagedENetInterface and
                // throws InvalidCastException otherwise. Null results of Device or DiscoveryDevice
                // lead to false below.
                var managedDevice = ((IManagedENetInterface)SympholightInstance)?.Device;
                var localDevice = managedDevice?.DiscoveryDevice;

                if (deviceConfiguration is null || localDevice is null)
                    return false;

                // The hardware base is tested as a bit flag here, while the can-execute methods
                // compare it for equality. A value combining Torverex4260 with other bits passes this
                // test but fails those.
                if (((int)deviceConfiguration.GetPropertyValue(ENet2DeviceConfigurationSympholight.HardwareBaseProperty) & (int) SympholightHardwareBase.Torverex4260) == 0)
                    return false;

                // Equal versions compare to zero and report no update; only a strictly older
                // device version returns true.
                return deviceConfiguration.GetPropertyValue(ENet2DeviceConfigurationSympholight.SoftwareVersionProperty).CompareTo(localDevice.SoftwareVersion) < 0;
            }
        }

        /// <summary>
        /// The setter raises PropertyChanged on every write, even when the value does not change.
        /// </summary>
        public bool IsSharingLicense
        {
            get { return _isSharingLicense; }
            set
            {
                _isSharingLicense = value;
                OnPropertyChanged(nameof(IsSharingLicense));
            }
        }

        /// <summary>
        /// Read-only in effect: the name comes from the device and the setter discards values.
        /// Renames reach the view through DeviceNameChanged.
        /// </summary>
        public override string Name
        {
            get { return SympholightInstance?.Name; }
            set { }
        }

        /// <summary>
        /// Written by HandleDeviceStatus on whichever thread raised DeviceStatusChanged, through
        /// the base's SetPropertyAsync, rather than being queued on the dispatcher like the other
        /// handlers.
        /// </summary>
        public SympholightDeviceStatus Status
        {
            get { return _status; }
            set { SetPropertyAsync(ref _status, value); }
        }

        public bool IsOnline => SympholightInstance.IsOnline;

        public bool IsAvailable => SympholightInstance.IsAvailable;

        /// <summary>
        /// Shared source for ModelInfo. It is null when there is no configuration or no version
        /// value.
        /// </summary>
        IVersionNo SoftwareVersion => SympholightInstance?.DeviceConfiguration?.GetPropertyValue(
            ENet2DeviceConfigurationSympholight.SoftwareVersionProperty);

        #endregion

        #region Methods

        /// <summary>
        /// Unsubscribing before base.Cleanup stops new device events from queuing UI work for an
        /// element whose own event subscribers are cleared next.
        /// </summary>
        public override void Cleanup()
        {
            var instance = SympholightInstance;
            if (instance != null)
            {
                instance.DeviceNameChanged -= sympholightInstance_DeviceNameChanged;
                instance.DeviceNotificationOccurred -= sympholightInstance_OnDeviceNotificationOccurred;
                instance.IsAvailableChanged -= sympholightInstance_IsAvailableChanged;
                instance.DeviceStatusChanged -= sympholightInstance_DeviceStatusChanged;
            }

            _remoteInstanceManager.ShareLicenseChanged -= remoteInstanceManager_ShareLicenseChanged;

            base.Cleanup();
        }

        /// <summary>
        /// LiveDevice returns the instance checked in the constructor, so remote control and
        /// restart are enabled for every element of this type.
        /// </summary>
        protected override bool CanExecuteOpenRemoteControlCmd(object obj)
        {
            return LiveDevice != null;
        }

        /// <summary>
        /// Upload needs only that the configuration defines an IP address and a configuration
        /// server port; their values are not inspected.
        /// </summary>
        protected override bool CanExecuteUploadShowCmd(object obj)
        {
            if (LiveDevice?.DeviceConfiguration != null)
            {
                if (LiveDevice.DeviceConfiguration.HasProperty(ENet2DeviceConfigurationSympholight.IpAddressProperty) &&
                    LiveDevice.DeviceConfiguration.HasProperty(ENet2DeviceConfigurationSympholight.ConfigurationServerPortProperty))
                    return true;
            }
            return false;
        }

        protected override bool CanExecuteUnloadShowCmd(object obj)
        {
            if (LiveDevice?.DeviceConfiguration != null)
            {
                // Equals compares against the boxed enum value, so only an exact Torverex4260 hardware
                // base matches; the version gate is applied after that.
                if (LiveDevice.DeviceConfiguration.GetPropertyValue(ENet2DeviceConfigurationSympholight.HardwareBaseProperty).Equals(SympholightHardwareBase.Torverex4260))
                    return SupportsRemoteShowUnload;
            }

            return false;
        }

        protected override bool CanExecuteMuteCmd(object obj)
        {
            return SupportsRemoteMuting;
        }

        protected override bool CanExecuteRestartCmd(object obj)
        {
            return LiveDevice != null;
        }

        /// <summary>
        /// Update, reset to default, log download and network configuration share this one gate: an
        /// exact Torverex4260 hardware base. Unlike unload, they have no version check.
        /// </summary>
        protected override bool CanExecuteUpdateCmd(object obj)
        {
            if (LiveDevice?.DeviceConfiguration != null)
            {
                if (LiveDevice.DeviceConfiguration.GetPropertyValue(ENet2DeviceConfigurationSympholight.HardwareBaseProperty).Equals(SympholightHardwareBase.Torverex4260))
                    return true;
            }

            return false;
        }

        protected override bool CanExecuteResetToDefaultCmd(object obj)
        {
            if (LiveDevice?.DeviceConfiguration != null)
            {
                if (LiveDevice.DeviceConfiguration.GetPropertyValue(ENet2DeviceConfigurationSympholight.HardwareBaseProperty).Equals(SympholightHardwareBase.Torverex4260))
                    return true;
            }

            return false;
        }

        protected override bool CanExecuteDownloadLogFilesCmd(object obj)
        {
            if (LiveDevice?.DeviceConfiguration != null)
            {
                if (LiveDevice.DeviceConfiguration.GetPropertyValue(ENet2DeviceConfigurationSympholight.HardwareBaseProperty).Equals(SympholightHardwareBase.Torverex4260))
                    return true;
            }
            return false;
        }

        protected override bool CanExecuteConfigureNetworkCmd(object obj)
        {
            if (LiveDevice?.DeviceConfiguration != null)
            {
                if (LiveDevice.DeviceConfiguration.GetPropertyValue(ENet2DeviceConfigurationSympholight.HardwareBaseProperty).Equals(SympholightHardwareBase.Torverex4260))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Swagger and the scheduler depend only on the version properties, with no hardware-base
        /// test.
        /// </summary>
        protected override bool CanExecuteOpenSwaggerCmd(object obj)
        {
            return SupportsOpenSwagger;
        }

        protected override bool CanExecuteOpenSchedulerCmd(object obj)
        {
            return SupportsOpenScheduler;
        }

        /// <summary>
        /// Passes this element to the parent's remote control. IsSharingLicense changes later, when
        /// the manager raises ShareLicenseChanged.
        /// </summary>
        private void ExecuteShareLicense(object obj)
        {
            ParentViewModel.RemoteControl.ToggleShareLicense(this);
        }

        private void sympholightInstance_IsAvailableChanged(object sender, EventArgs e)
        {
            // Without a WPF Application there is no dispatcher to queue on, so the availability
            // change is dropped.
            if (Application.Current == null)
            {
                return;
            }

            // Device events may arrive off the UI thread, so the property notification is queued
            // through DispatcherWrapper.
            DispatcherWrapper.InvokeAsync(OnSympholightIsAvailableChanged);
        }

        private void sympholightInstance_DeviceStatusChanged(object sender, ValueChangedEventArgs<Tuple<int, int, bool>> e)
        {
            // The tuple carries, in this order, the total of reserved global patterns, this
            // owner's reserved patterns and the license-shared flag.
            HandleDeviceStatus(e.NewValue.Item1, e.NewValue.Item2, e.NewValue.Item3);
        }

        /// <summary>
        /// The checks run in order, so the shared flag wins over the counts. Examples: (0,0,false)
        /// gives Unloaded, (5,0,false) gives RunningWithoutBlocks, (5,5,false) gives
        /// RunningWithOwnBlocks and (5,3,false) gives RunningWithSharedBlocks. Any call with true
        /// gives RunningWithShowLicenseShared.
        /// </summary>
        private void HandleDeviceStatus(int totalNumNotFreeGlobalPatterns, int numNotFreeGlobalPatternsOfOwner, bool isLicenseShared)
        {
            // Show sharing icon if another instance has reserved a pattern in the shared licensing context, even if no projects are loaded.
            if (isLicenseShared)
            {
                Status = SympholightDeviceStatus.RunningWithShowLicenseShared;
            }
            else if (totalNumNotFreeGlobalPatterns == 0)
            {
                // unloaded
                Status = SympholightDeviceStatus.Unloaded;
            }
            else if (numNotFreeGlobalPatternsOfOwner == 0)
            {
                // running without licence
                Status = SympholightDeviceStatus.RunningWithoutBlocks;
            }
            else if (totalNumNotFreeGlobalPatterns == numNotFreeGlobalPatternsOfOwner)
            {
                // running with own license
                Status = SympholightDeviceStatus.RunningWithOwnBlocks;
            }
            else
            {
                // running with license shared by third party
                Status = SympholightDeviceStatus.RunningWithSharedBlocks;
            }
        }

        void sympholightInstance_OnDeviceNotificationOccurred(object sender, EventArgs args)
        {
            // Re-raised through the base's OnDeviceNotificationOccurred on the dispatcher, so
            // subscribers to DeviceNotificationOccurred run there.
            DispatcherWrapper.InvokeAsync(OnDeviceNotificationOccurred);
        }

        private void sympholightInstance_DeviceNameChanged(object sender, ValueChangedEventArgs<string> e)
        {
            // Only the notification is queued. The new value is read back through Name, which
            // reads it from the device.
            DispatcherWrapper.InvokeAsync(OnSympholightDeviceNameChanged);
        }

        private void remoteInstanceManager_ShareLicenseChanged(
            object sender, ValueEventArgs<IRemoteControlClient> e)
        {
            // The manager event is not specific to this element, so clients not responsible for
            // this device are ignored. The as cast yields null for any other ILiveDevice type.
            if (!e.Value.IsResponsibleFor(LiveDevice as Torverex.Devices.DeviceManagement.LiveDevice))
            {
                return;
            }

            // IsCurrentlySharingLicense is read inside the queued action, so it reflects the
            // client's state when the dispatcher runs it. Without an Application, nothing is
            // updated.
            Application.Current?.Dispatcher.BeginInvoke(
                new Action(
                    () => { IsSharingLicense = e.Value.IsCurrentlySharingLicense; }));
        }

        void OnSympholightIsAvailableChanged()
        {
            OnPropertyChanged(nameof(IsAvailable));
        }

        void OnSympholightDeviceNameChanged()
        {
            OnPropertyChanged(nameof(Name));
        }
        #endregion
    }
}
