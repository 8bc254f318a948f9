/*
 * Provides two commands that switch every selected project device between bootloader and
 * operational runlevel on its live ENet interface. Devices whose live device is not an ENet
 * interface are skipped without error.
 */
using System.Windows.Input;
using Torverex.Devices.Contracts.Internal.DeviceManagement;
using Torverex.Devices.Contracts.Internal.Enet.Protocol;
using Torverex.Devices.Contracts.Internal.Interfaces.Protocols.ENet.Management;
using Torverex.Devices.ENet.Protocol;
using Sympholight.Common.Commands;

namespace Sympholight.SetupTab.ProjectSetupTree.Controllers.ViewModel
{
    public partial class BootloaderLogic
    {
        private readonly ControllersInProjectTreeVm _vm;
        private readonly ICommand _enterBootloaderCommand;
        private readonly ICommand _exitBootloaderCommand;
        

        public BootloaderLogic(ControllersInProjectTreeVm vm)
        {
            _vm = vm;
            _enterBootloaderCommand = new RelayCommand(EnterBootloader_Executed, EnterBootloader_CanExcute);
            _exitBootloaderCommand = new RelayCommand(ExitBootloader_Executed, ExitBootloader_CanExcute);
        }

        public ICommand EnterBootloaderCmd => _enterBootloaderCommand;
        public ICommand ExitBootloaderCmd => _exitBootloaderCommand;

        /// <summary>
        /// Exit is enabled under exactly the same condition as enter.
        /// </summary>
        private bool ExitBootloader_CanExcute(object arg)
        {
            return EnterBootloader_CanExcute(arg);
        }

        private void ExitBootloader_Executed(object obj)
        {
            // The selection is read from the tree view model each time the command runs, so the
            // command acts on whatever is selected at execution time.
            var selectedDevices = this._vm.SelectedDevices;
            for (var n = 0; n < selectedDevices.Count; ++n)
                (selectedDevices[n].ManagedDevice.LiveDevice as IManagedENetInterface)?.SetRunlevel(
                    ENetRunlevel.Operational);
        }

        private bool EnterBootloader_CanExcute(object arg)
        {
            return EnterBootloader_CanExcute();
        }

        private void EnterBootloader_Executed(object obj)
        {
            var selectedDevices = this._vm.SelectedDevices;
            for (var n = 0; n < selectedDevices.Count; ++n)
                (selectedDevices[n].ManagedDevice.LiveDevice as IManagedENetInterface)?.SetRunlevel(
                    ENetRunlevel.Bootloader);
        }
    }
}
