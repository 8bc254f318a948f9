/*
 * Keeps a list of running instances, with the local self element always placed first, and exposes
 * it through a default collection view. The view's current item drives three things: the property
 * grid, the identify notification on the matching live device, and whether the share-license
 * command can run. When the device manager reports changed instances, the handler moves onto the
 * dispatcher thread and asks a helper updater to rebuild the list. That helper receives this view
 * model together with the shared lookup dictionary.
 */
namespace Sympholight.SetupTab.ProjectSetupTree.SympholightInstances.ViewModel  {
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.Threading;
    using System.Windows;
    using System.Windows.Data;
    using System.Windows.Input;


    using Torverex.Contracts.Internal;
    using Torverex.Devices.Contracts.Internal.DeviceManagement;
    using Torverex.Devices.Contracts.Internal.Interfaces.Protocols.ENet.Management;
    using Torverex.Devices.Contracts.Internal.Interfaces.RemoteControl;

    using Common;
    using Common.Commands;

    /// <summary>
    ///     Viewmodel for visual device manager controller
    /// </summary>
    public class SympholightInstanceControlViewModel : NotifyChangeBase {
        /// <summary>
        /// Maps each live interface to its tree element; the same dictionary instance is handed to
        /// the updater, so both see the same entries.
        /// </summary>
        private readonly Dictionary<ILiveENet2InterfaceSympholight, TreeElement> runningSympholightsLookup = new Dictionary<ILiveENet2InterfaceSympholight, TreeElement>();

        private MySympholightShowElement sympholightSelfElement;
        private bool isIdentifyEnabled;

        private RemoteControlViewModel remoteControl;
        private FileUploaderControlViewModel showUploader;
        private ISympholightConfigurationInternal configuration;
        private IRemoteInstanceManager remoteInstanceManager;
        private IDevicesManager deviceManager;
        private SelectionManager selectionManager;

        internal RemoteControlViewModel RemoteControl {
            get => this.remoteControl;
            set => this.remoteControl = value;
        }

        internal FileUploaderControlViewModel ShowUploader {
            get => this.showUploader;
            set => this.showUploader = value;
        }

        internal ISympholightConfigurationInternal Configuration {
            get => this.configuration;
            set => this.configuration = value;
        }

        internal IRemoteInstanceManager RemoteInstanceManager {
            get => this.remoteInstanceManager;
            set => this.remoteInstanceManager = value;
        }

        internal IDevicesManager DeviceManager {
            get => this.deviceManager;
            set => this.deviceManager = value;
        }

        internal SelectionManager SelectionManager {
            get => this.selectionManager;
            set => this.selectionManager = value;
        }

        private readonly ObservableCollection<TreeElement> runningSympholights;
        private readonly ICollectionView runningSympholightsView;
        /// <summary>
        ///     Running instances of Sympholight
        /// </summary>
        public ObservableCollection<TreeElement> RunningSympholights => this.runningSympholights;

        /// <summary>
        ///     View over the devices
        /// </summary>
        public ICollectionView RunningSympholightsView => this.runningSympholightsView;

        /// <summary>
        ///     Value of the self element.
        /// </summary>
        public MySympholightShowElement SympholightSelfElement {
            get => this.sympholightSelfElement;

            set => this.SetProperty(ref sympholightSelfElement, value);
        }

        /// <summary>
        ///     Whether the identify notification should be enabled.
        /// </summary>
        public bool IsIdentifyEnabled {
            get => this.isIdentifyEnabled;

            set {
                // Acts only on a real change, and switches the device notification before raising
                // the property change, so bound listeners observe the device already updated.
                if (value != isIdentifyEnabled) {
                    EnableIdentification(value);
                    this.SetProperty(ref isIdentifyEnabled, value);
                }
            }
        }

        private readonly ICommand shareLicenseCmd;

        /// <summary>
        ///     Command to show the <see cref="RemoteControlViewModel"/> dialogue.
        /// </summary>
        public ICommand ShareLicenseCmd => this.shareLicenseCmd;

        /// <summary>
        ///     ViewModel to display instances of Sympholight
        /// </summary>
        public SympholightInstanceControlViewModel(
            IDevicesManager             devicesManager,
            IRemoteInstanceManager      remoteInstanceManager,
            ISympholightConfigurationInternal backendConfiguration,
            SelectionManager selectionManager) : base(null) {
            this.DeviceManager            = devicesManager;
            this.RemoteInstanceManager    = remoteInstanceManager;
            this.RemoteControl            = new RemoteControlViewModel(this.RemoteInstanceManager);
            this.Configuration            = backendConfiguration;
            this.SelectionManager         = selectionManager;
            // The self element receives this view model as its third argument, so it is built
            // before the collection that holds it.
            this.SympholightSelfElement   = new MySympholightShowElement(this.Configuration,
                                                                         this.DeviceManager,
                                                                         this);
            // Seeds the collection with the self element, so the list is never empty before the
            // first refresh.
            runningSympholights           = new ObservableCollection<TreeElement>{this.SympholightSelfElement};
            // GetDefaultView returns the view WPF uses for this collection, so its current item is
            // the one every selection handler below reads.
            runningSympholightsView       = CollectionViewSource.GetDefaultView(runningSympholights);
            runningSympholightsView.CurrentChanging += OnRunningSympholightsViewCurrentChanging;
            runningSympholightsView.CurrentChanged  += OnRunningSympholightsViewCurrentChanged;
            // The handler dereferences the updater field, which is assigned just below and before
            // the first refresh at the end of the constructor.
            this.DeviceManager.SympholightInstancesChanged += this.OnSympholightInstancesChanged;
            runningSympholightsUploader   = new Helper.RunningSympholightsUpdater(
                                                    this,
                                                    this.DeviceManager,
                                                    this.RemoteInstanceManager,
                                                    this.runningSympholightsLookup);
            shareLicenseCmd               = new RelayCommand(ShowShareLicenseDlg, CanShare);

            // Fills the list once at construction instead of waiting for the first
            // instances-changed event.
            this.runningSympholightsUploader.UpdateRunningSympholightsList();
        }

        #region public functions

        private bool CanShare(object param) {
            // True only when the current item is a SympholightShowElement that is not already
            // sharing its license; any other item, or no item, disables the command.
            return (runningSympholightsView.CurrentItem is SympholightShowElement tsse)
                   && !tsse.IsSharingLicense;
        }

        private void ShowShareLicenseDlg(object param) {
            // Reads the current item at execution time, so the dialogue targets whatever is
            // selected when the command fires.
            var viewModel = runningSympholightsView.CurrentItem as SympholightShowElement;
            this.RemoteControl.Execute(viewModel);
        }

        private void OnRunningSympholightsViewCurrentChanging(object          sender, 
                                                              CurrentChangingEventArgs e) {
            // Runs before the current item moves, and only while identification is on, so the
            // notification is switched off on the device being left.
            bool enable = this.IsIdentifyEnabled;
            if (enable) {
                var d = runningSympholightsView.CurrentItem as SympholightShowElementBase;
                var dev = d?.LiveDevice;
                if (dev != null
                    && dev.IsDeviceNotificationEnabled) {
                    dev.IsDeviceNotificationEnabled = false;
                }
            }
        }

        private void OnRunningSympholightsViewCurrentChanged(object sender, EventArgs e) {
            object[]   data = null;
            var newItem = runningSympholightsView.CurrentItem;
            // Pattern cases are tested in order, so an item matching SympholightShowElementBase
            // never reaches the second case. A null current item, or any other type, leaves data
            // null.
            switch (newItem) {
                case SympholightShowElementBase ssb: {
                    // A base element without a live device also leaves data null, and that null is
                    // still passed to the property grid.
                    if (ssb.LiveDevice != null) {
                        if (this.IsIdentifyEnabled) {
                            ssb.LiveDevice.IsDeviceNotificationEnabled = true;
                        }

                        // Re-enables the notification on the newly current device when identify is
                        // on, pairing with the switch-off in the changing handler.
                        data = new object[] {ssb.LiveDevice};
                    }
                    break;
                }
                case MySympholightShowElement tsse: {
                    data = new object[] {new MySympholightShowElementPropertyGridData(tsse)};
                    break;
                }
            }

            // Always called, so the property grid is replaced, or given null, on every change of
            // the current item.
            this.SelectionManager.SetPropertyGridProvider(data);
        }

        /// <summary>
        ///     Mutes or unmutes Sympholight (which is also a unit).
        /// </summary>
        public void MuteSympholight() {
            // Passes true whenever IsMuted is anything other than true. For example, false gives
            // SetMuted(true), and if the property is nullable, a null value mutes as well.
            this.DeviceManager.SetMuted(this.DeviceManager.IsMuted != true);
        }
        #endregion public functions

        #region private functions

        /// <summary>
        /// Created in the constructor with this view model, both managers and the shared lookup;
        /// every list refresh goes through it.
        /// </summary>
        private readonly Helper.RunningSympholightsUpdater runningSympholightsUploader;

        private void OnSympholightInstancesChanged(object sender, EventArgs e) {
            // The event may arrive on any thread, but the collection behind the bound view must be
            // changed on the dispatcher thread. On that thread the refresh runs inline; otherwise
            // it is queued with InvokeAsync and runs later.
            if (DispatcherWrapper.CurrentDispatcher.Thread == Thread.CurrentThread) {
                Action_OnSympholightInstancesChanged(e);
            } else {
                DispatcherWrapper.InvokeAsync(() => Action_OnSympholightInstancesChanged(e));
            }
        }

        private void Action_OnSympholightInstancesChanged(EventArgs param) {
            this.runningSympholightsUploader.UpdateRunningSympholightsList();
        }

        /// <summary>
        /// Touches only the current item's live device. It does nothing when the current item is
        /// not a SympholightShowElementBase, has no live device, or already has the requested
        /// notification state.
        /// </summary>
        private void EnableIdentification(bool identify) {
            var viewModel = runningSympholightsView.CurrentItem as SympholightShowElementBase;
            ILiveDevice device = viewModel?.LiveDevice;
            if (device != null
                && device.IsDeviceNotificationEnabled != identify) {
                device.IsDeviceNotificationEnabled = identify;
            }
        }
        #endregion private functions
    }
}
