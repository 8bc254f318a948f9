/*
 * Provides the shared tree-element behaviour for live device entries: command properties,
 * highlight state, device-notification forwarding and IP address collection. The constructor pairs
 * each of the eleven commands with a virtual execute method and an abstract can-execute predicate.
 * Subclasses therefore decide when a command is available, while execution defaults to the parent
 * view model's RemoteControl, or its ShowUploader for uploads. GetIpAddresses reads the abstract
 * LiveDevice's configuration and alternative addresses into a de-duplicated set. Subclasses raise
 * DeviceNotificationOccurred through OnDeviceNotificationOccurred, and Cleanup drops its
 * subscribers before the base cleanup.
 */
using Torverex.Contracts.Internal;
using SympholightCore.ENet.Management;
using SympholightCore.Cooperation.Management;
using Torverex.Contracts.Internal.Devices;
using Torverex.Devices.Contracts.Internal.DeviceManagement;
using Torverex.Devices.Contracts.Internal.Interfaces.Protocols.ENet.Management;
using Torverex.Devices.ENet.Management;
using Torverex.Devices.Interfaces.Protocols.ENet.Management;
using Sympholight.Common.Commands;
using Sympholight.MessageBoxThemed;
using Sympholight.SetupTab.ProjectSetupTree.SympholightInstances.View;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using MessageBox = Sympholight.MessageBoxThemed.MessageBox;

namespace Sympholight.SetupTab.ProjectSetupTree.SympholightInstances.ViewModel
{
    /// <summary>
    /// Common base class for sympholight instances, SPD 2 controllers and SPX.
    /// </summary>
    public abstract class SympholightShowElementBase : TreeElement
    {
        /// <summary>
        /// Raw per-element request. It only takes effect while HighlightConnectionMode is on; see
        /// IsHighlighted.
        /// </summary>
        bool _isHighlighted;

        /// <summary>
        /// Abstract base class for sympholight instances.
        /// </summary>
        protected SympholightShowElementBase(SympholightInstanceControlViewModel parentVm)
            : base(parentVm)
        {
            // The predicates bind to derived overrides that may read derived fields, which are
            // assigned only after this base constructor returns.
            OpenRemoteControlCmd = new RelayCommand(ExecuteOpenRemoteControlCmd, CanExecuteOpenRemoteControlCmd);
            UploadShowCmd = new RelayCommand(ExecuteUploadShowCmd, CanExecuteUploadShowCmd);
            UnloadShowCmd = new RelayCommand(ExecuteUnloadShowCmd, CanExecuteUnloadShowCmd);
            MuteCmd = new RelayCommand(ExecuteMuteCmd, CanExecuteMuteCmd);
            RestartCmd = new RelayCommand(ExecuteRestartCmd, CanExecuteRestartCmd);
            UpdateCmd = new RelayCommand(ExecuteUpdateCmd, CanExecuteUpdateCmd);
            ResetToDefaultCmd = new RelayCommand(ExecuteResetToDefaultCmd, CanExecuteResetToDefaultCmd);
            DownloadLogFilesCmd = new RelayCommand(ExecuteDownloadLogFilesCmd, CanExecuteDownloadLogFilesCmd);
            OpenSwaggerCmd = new RelayCommand(ExecuteOpenSwaggerCmd, CanExecuteOpenSwaggerCmd);
            ConfigureNetworkCmd = new RelayCommand(ExecuteConfigureNetworkCmd, CanExecuteConfigureNetworkCmd);
            OpenSchedulerCmd = new RelayCommand(ExecuteOpenSchedulerCmd, CanExecuteOpenSchedulerCmd);
        }

        #region Properties

        public abstract ILiveDevice LiveDevice { get; }

        /// <summary>
        /// Gets a value indicating whether hardware is in highlight connection mode,
        /// i.e. selecting it will make the link in the design pane visible.
        /// </summary>
        public static bool HighlightConnectionMode { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the connections for this sympholight instance
        /// should be displayed in the device design pane.
        /// </summary>
        public bool IsHighlighted
        {
            get
            {
                // Returns false whenever the static mode is off, even if true was stored.
                // Switching the mode off changes this result without a change event from this
                // element.
                return _isHighlighted ? HighlightConnectionMode : false;
            }
            set
            {
                var isHighlighted = _isHighlighted;
                // Example: with the mode off, setting true stores false, so nothing is raised if
                // the stored value was already false.
                _isHighlighted = HighlightConnectionMode && value;
                if (isHighlighted != _isHighlighted)
                {
                    OnPropertyChanged(nameof(IsHighlighted));
                }
            }
        }

        /// <inheritdoc />
        public override bool IsEditable => false;

        #endregion

        public ICommand OpenRemoteControlCmd { get; }

        public ICommand UploadShowCmd { get; }

        public ICommand UnloadShowCmd { get; }

        public ICommand MuteCmd { get; }

        public ICommand RestartCmd { get; }

        public ICommand UpdateCmd { get; }

        public ICommand ResetToDefaultCmd { get; }

        public ICommand DownloadLogFilesCmd { get; }

        public ICommand OpenSwaggerCmd { get; }

        public ICommand ConfigureNetworkCmd { get; }

        public ICommand OpenSchedulerCmd { get; }

        /// <summary>
        /// Occurs when the device notified a change occurred.
        /// </summary>
        public event EventHandler DeviceNotificationOccurred;

        /// <summary>
        /// Detaches every subscriber without the rest of Cleanup, so handlers can be attached again
        /// afterwards.
        /// </summary>
        public void ClearAllDeviceNotificationOccuredEventHandlers()
        {
            DeviceNotificationOccurred = null;
        }

        public override void Cleanup()
        {
            // Clearing the event releases the references this element holds to its subscribers
            // before the base cleanup runs.
            DeviceNotificationOccurred = null;

            base.Cleanup();
        }

        /// <summary>
        /// Returns an empty set when LiveDevice is null. Otherwise the HashSet merges repeats, so a
        /// network-port address equal to the main address appears once.
        /// </summary>
        public IReadOnlyCollection<string> GetIpAddresses()
        {
            var result = new HashSet<string>();
            if (LiveDevice != null)
            {
                var config = LiveDevice.DeviceConfiguration;
                if (config != null)
                {
                    // Legacy configurations contribute only their single IP address. Other
                    // configuration types add nothing in this block but can still get alternative
                    // addresses below.
                    if (config is ENet2DeviceConfigurationLegacy)
                    {
                        result.Add(config.GetPropertyValue(ENet2DeviceConfigurationLegacy.IpAddressProperty).ToString());
                    }
                    else if (config is ENet2DeviceConfigurationSympholight || config is LocalDeviceConfigurationSympholight)
                    {
                        // LocalDeviceConfigurationSympholight is read with the ENet2 Sympholight
                        // property keys as well.
                        result.Add(config.GetPropertyValue(ENet2DeviceConfigurationSympholight.IpAddressProperty).ToString());

                        var hwBase = config.GetPropertyValue(ENet2DeviceConfigurationSympholight.HardwareBaseProperty);
                        // Torverex4260 and Torverex4320 expose an address on network port 1, and Torverex4340
                        // on port 2. Other hardware bases add only the main address.
                        if (hwBase == SympholightHardwareBase.Torverex4260 || hwBase == SympholightHardwareBase.Torverex4320)
                        {
                            result.Add(config.GetPropertyValue(ENet2DeviceConfigurationSympholight.NetworkPort1IpAddressProperty).ToString());
                        }

                        if (hwBase == SympholightHardwareBase.Torverex4340)
                        {
                            result.Add(config.GetPropertyValue(ENet2DeviceConfigurationSympholight.NetworkPort2IpAddressProperty).ToString());
                        }
                    }
                }

                // Alternative addresses are merged for any Sympholight interface, whatever its
                // configuration type.
                if (LiveDevice is ILiveENet2InterfaceSympholight sympholightInstance)
                {
                    foreach (var ipAdress in sympholightInstance.AlternativeIpAddresses)
                    {
                        result.Add(ipAdress.ToString());
                    }
                }
                
                // Removed after all additions, so the None and Any strings never reach callers,
                // whatever source added them.
                result.Remove(System.Net.IPAddress.None.ToString());
                result.Remove(System.Net.IPAddress.Any.ToString());
            }

            return result;
        }

        #region Methods

        /// <summary>
        /// Raises the event on the calling thread; SympholightShowElement calls this from the UI
        /// dispatcher.
        /// </summary>
        protected virtual void OnDeviceNotificationOccurred()
        {
            DeviceNotificationOccurred?.Invoke(this, EventArgs.Empty);
        }

        protected abstract bool CanExecuteOpenRemoteControlCmd(object obj);

        protected virtual void ExecuteOpenRemoteControlCmd(object obj)
        {
            ParentViewModel.RemoteControl.OpenWaveMode(this);
        }

        protected abstract bool CanExecuteOpenSwaggerCmd(object obj);

        protected virtual void ExecuteOpenSwaggerCmd(object obj)
        {
            ParentViewModel.RemoteControl.OpenSwagger(this);
        }

        protected abstract bool CanExecuteConfigureNetworkCmd(object obj);

        protected virtual void ExecuteConfigureNetworkCmd(object obj)
        {
            // The command parameter must be an IInputElement or null, because any other type makes
            // the cast throw.
            SympholightInstancesCommands.ConfigureNetwork.Execute(this, (IInputElement)obj);
        }

        protected abstract bool CanExecuteOpenSchedulerCmd(object obj);

        protected virtual void ExecuteOpenSchedulerCmd(object obj)
        {
            ParentViewModel.RemoteControl.OpenScheduler(this);
        }

        protected abstract bool CanExecuteUploadShowCmd(object obj);

        /// <summary>
        /// Upload goes through ShowUploader, the only action here not routed through RemoteControl.
        /// </summary>
        protected virtual void ExecuteUploadShowCmd(object obj)
        {
            ParentViewModel.ShowUploader.UploadAndLoadShow(this);
        }

        protected abstract bool CanExecuteUnloadShowCmd(object obj);

        protected virtual void ExecuteUnloadShowCmd(object obj)
        {
            // The prompt warns that the project file is unloaded with the show, and any answer
            // other than Yes aborts before RemoteControl is called.
            var result = MessageBox.Show(
                                     "You are going to unload the show including the project file. Are you sure?",
                                     "Unload Show",
                                     MessageBoxButton.YesNo,
                                     MessageBoxImage.Question);

            if (result != MessageBoxResult.Yes)
            {
                return;
            }

            ParentViewModel.RemoteControl.UnloadShow(this);
        }

        protected abstract bool CanExecuteMuteCmd(object obj);

        protected virtual void ExecuteMuteCmd(object obj)
        {
            // Each invocation calls ToggleMuteShowLicense; this element keeps no mute state of its
            // own.
            ParentViewModel.RemoteControl.ToggleMuteShowLicense(this);
        }

        protected abstract bool CanExecuteRestartCmd(object obj);

        protected virtual void ExecuteRestartCmd(object obj)
        {
            ParentViewModel.RemoteControl.RestartDevice(this);
        }

        protected abstract bool CanExecuteUpdateCmd(object obj);

        protected virtual void ExecuteUpdateCmd(object obj)
        {
            ParentViewModel.RemoteControl.StartUpdate(this);
        }

        protected abstract bool CanExecuteResetToDefaultCmd(object obj);

        protected virtual void ExecuteResetToDefaultCmd(object obj)
        {
            ParentViewModel.RemoteControl.ResetToDefault(this);
        }

        protected abstract bool CanExecuteDownloadLogFilesCmd(object obj);

        protected virtual void ExecuteDownloadLogFilesCmd(object obj)
        {
            ParentViewModel.RemoteControl.DownloadLogFiles(this);
        }

        #endregion
    }
}
