/*
 * Code-behind for a multi-select device tree that hosts command handlers for network
 * configuration, file upload and Modbus device setup. Each CanExecute handler checks the tree's
 * current selection and the view model's IsMuted flag. Each Executed handler turns the selection
 * into device lists and opens a modal window owned by the application's main window. Selection
 * changes are forwarded to ControllersInProjectTreeVm.OnTreeSelectionChanged, but while the left
 * mouse button is held they wait until it is released.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using MultiSelectTreeViewLib.Controls;
using Sympholight.SetupTab.ProjectSetupTree.Controllers.ViewModel;
using Torverex.Devices.Contracts.Internal;
using Torverex.Devices.Contracts.Internal.DeviceManagement;
using Torverex.Devices.Contracts.Internal.Enet.Protocol;
using Torverex.Devices.Contracts.Internal.Interfaces.Protocols.ENet.Management;
using Torverex.Devices.ENet.Management;
using Torverex.Devices.ENet.Protocol;
using Torverex.Devices.Interfaces.Modbus;

namespace Sympholight.SetupTab.ProjectSetupTree.Controllers.View
{
    /// <summary>
    /// Interaktionslogik für ControllersInProjectTree.xaml
    /// </summary>
    public partial class ControllersInProjectTree : UserControl
    {
        /// <summary>
        /// Registered without metadata, so it defaults to false; when true, CanModifyDevice
        /// disables the modify-device command whatever is selected.
        /// </summary>
        public static readonly DependencyProperty IsDeviceManagerDialogProperty = 
            DependencyProperty.Register("IsDeviceManagerDialog", typeof(bool), typeof(ControllersInProjectTree));

        /// <summary>
        /// The network dialog and its view model are kept while the dialog is open, so
        /// NetworkDialogVmOnCloseRequested can close and dispose both and then reset them to null.
        /// </summary>
        private NetworkConfigurationDialog _networkConfigDialog;
        private NetworkConfigurationDialogViewModel _networkDialogVm;
        /// <summary>
        /// Set when the selection changes during a left-button drag; OnMouseLeftButtonUp then sends
        /// one deferred notification, and TriggerSelectionChanged clears the flag.
        /// </summary>
        private bool _dragMutedSelection;

        public ControllersInProjectTree()
        {
            this.InitializeComponent();
        }

        public bool IsDeviceManagerDialog
        {
            get { return (bool)this.GetValue(IsDeviceManagerDialogProperty); }
            set { this.SetValue(IsDeviceManagerDialogProperty, value); }
        }

        /// <summary>
        /// With no ControllersInProjectTreeVm as DataContext the tree counts as not muted, so the
        /// commands are judged by the selection alone.
        /// </summary>
        private bool IsMuted
        {
            get
            {
                var itemsControllerInProjectVm = this.DataContext as ControllersInProjectTreeVm;
                if (itemsControllerInProjectVm != null )
                {
                    return itemsControllerInProjectVm.IsMuted;
                }
                return false;
            }
        }

        public IList GetSelectedItems()
        {
            return _networkDeviceTree.SelectedItems;
        }

        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonUp(e);

            // A notification is sent here only when a selection made with the button held is
            // waiting; ordinary clicks were already reported by TheTreeSelectionChanged.
            if (_dragMutedSelection)
            {
                this.TriggerSelectionChanged();
            }
        }

        private void ControllersInProjectTreeDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            var vm = this.DataContext as ControllersInProjectTreeVm;
            if (vm != null)
            {
                // A new binding to the new view model is made each time a
                // ControllersInProjectTreeVm arrives; a DataContext of another type leaves the
                // previous binding in place.
                var binding = new Binding { Source = vm, Path = new PropertyPath("SelectedDevices") };
                BindingOperations.SetBinding(_networkDeviceTree, MultiSelectTreeView.SelectedItemsProperty, binding);
            }
        }

        private bool CanConfigNetworkExecute()
        {
            if (this.IsMuted)
            {
                return false;
            }

            IList selectedItems = _networkDeviceTree.SelectedItems;
            // The foreach casts every selected item to NetworkDeviceViewModel, so the selection
            // must hold only such items; a single item that is not an online Sympl controller
            // disables the command.
            foreach (NetworkDeviceViewModel dev in selectedItems)
            {
                var conVm = dev as ControllerViewModel;
                if ( (conVm == null) || (conVm.IsOnline == false) || (conVm.IsSympl == false) )
                {
                    return false;
                }
            }
            // An empty selection passes the loop, so this count check is what disables the command
            // when nothing is selected.
            return selectedItems.Count > 0;
        }

        private void CanConfigureNetwork(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = this.CanConfigNetworkExecute();
        }

        private void ConfigureNetworkExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            IList selectedItems = _networkDeviceTree.SelectedItems;
            var ipStringList = new List<string>();
            
            // Keyed by managed interface, so the same interface appearing twice would make Add
            // throw. Selected items lacking a managed interface or a live device are listed by
            // display name instead.
            var devices = new Dictionary<IManagedDevice, ILiveDevice>();
            bool atleastOneSelectedDeviceSupportsEthernetConfig = false;
            for (int i = 0; i < selectedItems.Count; ++i)
            {
                var dev = selectedItems[i] as ControllerViewModel;
                var managedDevice = dev?.ManagedDevice as IManagedInterface;
                var liveDevice = dev?.ManagedDevice.LiveDevice;

                if ((managedDevice != null) && (liveDevice != null))
                {
                    devices.Add(managedDevice, liveDevice);
                    // A device with no configuration, or with no protocol version property (which
                    // then reads as VersionNo.Empty), does not count; one device comparing at or
                    // above 10.7.3000 sets the flag for the whole dialog.
                    if (  ( liveDevice.DeviceConfiguration != null) && 
                          (liveDevice.DeviceConfiguration.GetPropertyValueOrDefault<IVersionNo>(ENet2DeviceConfigurationSympl.ProtocolVersionProperty, VersionNo.Empty).CompareTo(new VersionNo(10, 7, 3000)) >= 0 ))
                    {
                        atleastOneSelectedDeviceSupportsEthernetConfig = true;
                    }
                }
                else
                {
                    if (dev != null) ipStringList.Add(dev.DisplayName);
                }
            }

            // The dialog opens whenever something is selected, even if no device qualified; it
            // then gets an empty dictionary and only the collected names.
            if (selectedItems.Count > 0)
            {
                _networkDialogVm = new NetworkConfigurationDialogViewModel(devices, ipStringList, atleastOneSelectedDeviceSupportsEthernetConfig);
                // Subscribed before ShowDialog, which blocks until the window closes;
                // CloseRequested lets the view model have this control close and dispose the
                // dialog.
                _networkDialogVm.CloseRequested += this.NetworkDialogVmOnCloseRequested;
                _networkConfigDialog = new NetworkConfigurationDialog()
                                           {
                                               Owner = Application.Current.MainWindow,
                                               DataContext = _networkDialogVm,
                                               WindowStartupLocation = WindowStartupLocation.CenterScreen,
                                           };
                _networkConfigDialog.ShowDialog();
            }
        }

        private void NetworkDialogVmOnCloseRequested(object sender, EventArgs eventArgs)
        {
            if (_networkDialogVm != null)
            {
                // The handler is detached first, and both fields are reset at the end, so a later
                // call finds _networkDialogVm null and returns.
                _networkDialogVm.CloseRequested -= this.NetworkDialogVmOnCloseRequested;
                _networkConfigDialog?.Close();

                _networkConfigDialog?.Dispose();
                _networkDialogVm.Dispose();
                _networkDialogVm = null;
                _networkConfigDialog = null;
            }
        }

        private bool CanExecuteUploadFile()
        {
            if (this.IsMuted)
            {
                return false;
            }

            // Same rule as for network configuration: every selected item must be a controller
            // with file upload available, and at least one must be selected.
            IList selectedItems = _networkDeviceTree.SelectedItems;
            foreach (NetworkDeviceViewModel dev in selectedItems)
            {
                var conVm = dev as ControllerViewModel;
                if (conVm == null || conVm.IsFileUploadAvailable == false)
                {
                    return false;
                }
            }
            return selectedItems.Count > 0;
        }

        private void CanUploadFile(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = this.CanExecuteUploadFile();
        }

        private void UploadFileExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            IList selectedItems = _networkDeviceTree.SelectedItems;
            List<IManagedENetInterface> selectDevices = null;
            if (selectedItems != null)
            {
                selectDevices = new List<IManagedENetInterface>();
                for (int i = 0; i < selectedItems.Count; ++i)
                {
                    var dev = selectedItems[i] as ControllerViewModel;
                    // Only live devices implementing IManagedENetInterface are passed on; other
                    // selected items are skipped without notice.
                    var mDev = dev?.ManagedDevice.LiveDevice as IManagedENetInterface;

                    if (mDev != null)
                    {
                        selectDevices.Add(mDev);
                    }
                }
            }

            // The null-conditional comparison is false both for a null list and for an empty one,
            // so the upload window opens only with at least one device.
            if (selectDevices?.Count > 0)
            {
                var fileWindow = new FileUploadWindow(selectDevices);
                fileWindow.Owner = Application.Current.MainWindow;
                fileWindow.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                fileWindow.ShowDialog();
            }
        }

        private void TheTreeSelectionChanged(object sender, EventArgs e)
        {
            // Check if the user holds the mouse button,
            // then we do not bind until the button is released
            // that speeds up the application when selecting many items
            if (Mouse.LeftButton == MouseButtonState.Pressed)
            {
                // We are dragging a large selection of items, only poke the target when the mouse is released
                _dragMutedSelection = true;
            }
            else
            {
                this.TriggerSelectionChanged();
            }
        }

        private void TriggerSelectionChanged()
        {
            var vm = this.DataContext as ControllersInProjectTreeVm;
            vm?.OnTreeSelectionChanged();

            // Cleared even when no view model is present, so a later button release does not
            // repeat the notification.
            _dragMutedSelection = false;
        }

        private void CanModifyDevice(object sender, CanExecuteRoutedEventArgs e)
        {
            bool retval = false;

            var vm = this.DataContext as ControllersInProjectTreeVm;
            // Enabled only for exactly one selected device whose type is a supported Modbus type,
            // and only outside the device manager dialog.
            if ((vm != null) && (vm.SelectedDevices.Count == 1) && (this.IsDeviceManagerDialog == false))
            {
                var deviceCvm = vm.SelectedDevices[0];
                if ((deviceCvm?.ManagedDevice != null) && ModbusInterfaceTypes.IsSupportedModbusType(deviceCvm.ManagedDevice.DeviceType))
                {
                    retval = true;
                }
            }

            e.CanExecute = retval;
        }

        private void ModifyDeviceExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            var vm = this.DataContext as ControllersInProjectTreeVm;
            if (vm == null)
            { return; }

            if (vm.SelectedDevices.Count != 1)
            { return; }

            var deviceCvm = vm.SelectedDevices[0];
            if (deviceCvm?.ManagedDevice == null)
            { return; }

            // Narrower than CanModifyDevice: only the serial Modbus type opens the setup window,
            // and any other supported Modbus type returns here without action.
            if (deviceCvm.ManagedDevice.DeviceType != ModbusInterfaceTypes.ModbusSerialType)
            { return; }

            var guid = deviceCvm.ManagedDevice.SystemDeviceID;
            // The setup window needs the view model's UndoRedoManager, SystemModel and
            // ModbusManager, plus a main window to own it; if any is missing, nothing opens.
            if ((vm.UndoRedoManager != null) && (vm.SystemModel != null) && (vm.ModbusManager != null))
            {
                if (Application.Current?.MainWindow != null)
                {
                    var deviceSetupWindow = new ModbusDeviceSetupWindow(vm.UndoRedoManager, vm.SystemModel, vm.ModbusManager, guid);
                    deviceSetupWindow.Owner = Application.Current.MainWindow;
                    deviceSetupWindow.ShowDialog();
                }
            }
        }
    }
}
