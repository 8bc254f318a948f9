/*
 * Exposes a command that resets the devices currently selected in the controllers tree view model.
 * The selection is read both when availability is queried and when the command runs, and CanReset
 * on that same selection decides whether the command is enabled.
 */
using System.Collections.Generic;
using Torverex.Devices.Contracts.Internal.Interfaces.Protocols.ENet.Management;
using Torverex.Devices.Interfaces.SymplTrace;
using Sympholight.Common.Commands;

namespace Sympholight.SetupTab.ProjectSetupTree.Controllers.ViewModel
{
    public partial class ResetDeviceLogic
    {
        #region Fields

        private readonly ControllersInProjectTreeVm _vm;
        private readonly RelayCommand _resetCommand;

        #endregion


        #region constructor

        public ResetDeviceLogic(ControllersInProjectTreeVm vm)
        {
            _vm = vm;
            _resetCommand = new RelayCommand(ResetCommand_Executed, ResetCommand_CanExecute);
        }

        #endregion


        #region Properties

        public RelayCommand ResetCommand
        {
            get { return _resetCommand; }
        }

        #endregion


        #region Methods

        private bool ResetCommand_CanExecute(object arg)
        {
            return CanReset(_vm.SelectedDevices);
        }

        private void ResetCommand_Executed(object obj)
        {
            Reset(_vm.SelectedDevices);
        }

        /// <summary>
        /// Static, so it can be called with any device collection, and an empty collection does
        /// nothing. A device whose live device is a SymplTrace master is reset to defaults.
        /// Otherwise an ENet interface gets ResetDevice, and any other live device is skipped.
        /// </summary>
        public static void Reset(ICollection<NetworkDeviceViewModel> devices)
        {
            foreach (var networkDeviceViewModel in devices)
            {
                var masterDev = networkDeviceViewModel.ManagedDevice.LiveDevice as IManagedSymplTraceMasterDevice;
                // The master check comes first, so a live device that implements both interfaces
                // only receives ResetToDefaults.
                if (masterDev != null)
                {
                    masterDev.ResetToDefaults();
                }
                else
                {
                    var iface = networkDeviceViewModel.ManagedDevice.LiveDevice as IManagedENetInterface;
                    iface?.ResetDevice();
                }
            }
        }

        #endregion
    }
}
