/*
 * Provides a restart command for the selected devices in the controllers tree view model.
 * CanRestart enables it based on the current selection, and running it restarts each selected
 * device whose live device is a SymplTrace master.
 */
using System.Windows.Input;
using Torverex.Devices.Contracts.Internal.DeviceManagement;
using Torverex.Devices.Interfaces.SymplTrace;
using Sympholight.Common.Commands;

namespace Sympholight.SetupTab.ProjectSetupTree.Controllers.ViewModel
{
    public class RestartDeviceLogic
    {
        #region Fields

        public RestartDeviceLogic(ControllersInProjectTreeVm vm)
        {
            _vm = vm;
            _restartDeviceCmd = new RelayCommand(RestartDeviceCmd_Executed, RestartDeviceCmd_CanExecute);
        }

        private readonly ControllersInProjectTreeVm _vm;

        private readonly ICommand _restartDeviceCmd;

        #endregion

        #region Properties

        public ICommand RestartDeviceCmd
        {
            get { return _restartDeviceCmd; }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Every selected item must be an online ControllerViewModel with SymplTrace features
        /// available, and a single failing item disables the command. An empty selection skips the
        /// loop and fails the final count check.
        /// </summary>
        private bool CanRestart()
        {
            var devices = _vm.SelectedDevices;

            foreach (var device in devices)
            {
                var controller = device as ControllerViewModel;
                if (controller == null || controller.IsOnline == false || controller.AreSymplTraceFeaturesAvailable == false)
                {
                    return false;
                }
            }

            return devices.Count > 0;
        }

        private bool RestartDeviceCmd_CanExecute(object parameter)
        {
            return CanRestart();
        }

        private void RestartDeviceCmd_Executed(object obj)
        {
            var devices = _vm.SelectedDevices;
            // The selection is read again at execution time, and items whose live device is not a
            // master are passed over without error.
            for (var i = 0; i < devices.Count; i += 1)
            {
                var master = devices[i].ManagedDevice.LiveDevice as IManagedSymplTraceMasterDevice;
                if (master == null)
                    continue;

                master.RestartDevice();
            }
        }

        #endregion
    }
}
