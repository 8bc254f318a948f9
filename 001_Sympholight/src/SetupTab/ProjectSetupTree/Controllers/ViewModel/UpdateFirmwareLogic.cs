/*
 * Wraps a firmware update command for the selected devices of the controllers tree view model.
 * CanInstallFirmware, applied to the current selection, decides whether the command is enabled.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Torverex.Devices.Contracts.Internal.Interfaces.Protocols.ENet.Management;
using Sympholight.Common.Commands;

namespace Sympholight.SetupTab.ProjectSetupTree.Controllers.ViewModel
{
    public partial class UpdateFirmwareLogic
    {
        #region Fields

        public UpdateFirmwareLogic(ControllersInProjectTreeVm vm)
        {
            _vm = vm;
            _updateFirmware = new RelayCommand(ProjectSetupTreeController_Execute, this.UpdateFirmware_CanExecute);
        }

        private readonly ControllersInProjectTreeVm _vm;

        private readonly RelayCommand _updateFirmware;

        #endregion

        #region Properties

        public RelayCommand UpdateFirmware
        {
            get { return _updateFirmware; }
        }

        #endregion

        #region Methods

        private bool UpdateFirmware_CanExecute(object parameter)
        {
            return CanInstallFirmware(_vm.SelectedDevices);
        }

        /// <summary>
        /// Works in two passes. The first collects the ENet interfaces among the selected live
        /// devices and skips everything else. The second starts UpdateFirmware on each collected
        /// interface with the same fixed arguments, so the list is complete before any update
        /// begins.
        /// </summary>
        private void ProjectSetupTreeController_Execute(object obj)
        {
            ObservableCollection<NetworkDeviceViewModel> deviceVms = _vm.SelectedDevices;

            var enets = new List<IManagedENetInterface>();

            for (int i = 0; i < deviceVms.Count; i += 1)
            {
                var enet = deviceVms[i].ManagedDevice.LiveDevice as IManagedENetInterface;
                if (enet != null)
                {
                    enets.Add(enet);
                }
            }

            for (int i = 0; i < enets.Count; i += 1)
            {
                enets[i].UpdateFirmware(null, true, true);
            }
        }

        #endregion
    }
}
