/*
 * Implements a command that clears the address of the selected network devices and of every
 * network device beneath them in the tree. CanUnassign checks the selection. On execution, the
 * managed devices are collected first, each selected device followed by its descendants
 * depth-first. An address change command is then recorded for each device inside one transaction
 * of the view model's command manager, and failures are logged rather than propagated.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Torverex.Devices.Contracts.Internal.Configuration;
using Torverex.Devices.Contracts.Internal.DeviceManagement;
using log4net;
using Sympholight.Commands;
using Sympholight.Commands.Devices;
using Sympholight.Common.Commands;
using System.Windows.Input;
using ICommand = System.Windows.Input.ICommand;

namespace Sympholight.SetupTab.ProjectSetupTree.Controllers.ViewModel
{
    public class UnassignLogic
    {
        #region Fields

        public UnassignLogic(ControllersInProjectTreeVm vm)
        {
            _vm = vm;
            _unassignCmd = new RelayCommand(UnassignCmd_Executed, this.UnassignCmd_CanExecute);
        }

        private readonly ControllersInProjectTreeVm _vm;

        private readonly ICommand _unassignCmd;

        #endregion

        #region Properties

        public ICommand UnassignCmd
        {
            get { return _unassignCmd; }
        }

        #endregion

        #region Methods

        /// <summary>
        /// The command is disabled by an empty selection, by any offline device, by any attached
        /// device, and by any controller whose Ip is null or empty.
        /// </summary>
        private bool CanUnassign()
        {
            var devices = _vm.SelectedDevices;
            if (devices.Count == 0)
                return false;

            foreach (var d in devices)
            {
                if (!d.IsOnline || d is AttachedDeviceViewModel)
                    return false;

                var controller = d as ControllerViewModel;
                if (controller != null && string.IsNullOrEmpty(controller.Ip))
                    return false;
            }

            return true;
        }

        private bool UnassignCmd_CanExecute(object parameter)
        {
            return CanUnassign();
        }

        private void UnassignCmd_Executed(object obj)
        {
            ObservableCollection<NetworkDeviceViewModel> deviceVms = _vm.SelectedDevices;
            ICommandManager cmdManager = _vm.UndoRedoManager;
            IDevicesManager devManager = _vm.DevicesManager;

            var networkDevices = new List<IManagedDevice>();

            // Each selected device is followed by its descendants, so a device that is selected
            // together with one of its ancestors appears twice in the list.
            for (int i = 0; i < deviceVms.Count; i += 1)
            {
                networkDevices.Add(deviceVms[i].ManagedDevice);
                GetChildren(deviceVms[i], networkDevices);
            }

            try
            {
                using (cmdManager.CreateTransaction(Strings.ResourceManager.GetString("ScriptIPAddressUnassign"), Strings.ResourceManager.GetString("ScriptIPAddressUnassign")))
                {
                    // Only devices for which GetEmptyAddress succeeds get a command, built from
                    // the returned empty address value and the device's address attribute. All
                    // other devices are left unchanged.
                    foreach (var networkDevice in networkDevices)
                    {
                        ISystemDevice systemDevice = networkDevice.SystemDevice;

                        object addressAttribute;
                        if (devManager.GetEmptyAddress(systemDevice, out addressAttribute))
                        {
                            cmdManager.RecordCommand(new ChangeAttributeCommand(addressAttribute, devManager.GetAddressAttributeForSystemDevice(systemDevice), ApplicationConstants.FocusSetup));
                        }
                    }
                }
            }
            catch (System.Exception e)
            {
                // Any exception raised while the transaction is built is logged through log4net
                // and swallowed, so the command never throws to its caller.
                LogManager.GetLogger(typeof(UnassignLogic)).Error("Error unassigning IP address", e);
            }
        }

        /// <summary>
        /// Recursion continues only through NetworkDeviceViewModel children, so a child item of
        /// another type is skipped together with its whole subtree.
        /// </summary>
        private static void GetChildren(NetworkDeviceViewModel deviceVM, IList<IManagedDevice> networkDevices)
        {
            foreach (TreeItemViewModel childVM in deviceVM.Children)
            {
                var networkChildVM = childVM as NetworkDeviceViewModel;
                if (networkChildVM != null)
                {
                    networkDevices.Add(networkChildVM.ManagedDevice);
                    GetChildren(networkChildVM, networkDevices);
                }
            }
        }

        #endregion
    }
}
