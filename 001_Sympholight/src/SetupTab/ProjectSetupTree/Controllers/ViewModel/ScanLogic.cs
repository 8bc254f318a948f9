/*
 * Builds a scan command over the selected devices of the controllers tree view model. The command
 * is enabled only when the selection is non-empty and every item is a controller that reports scan
 * availability. Running it walks the bus interfaces of each selected controller's system device
 * and asks the view model's DALI manager to start a scan on every connected DALI line bus.
 */
using System.Collections.Generic;
using Torverex.Devices.Interfaces.Dali.Topology;
using Sympholight.Common.Commands;
using System.Windows.Input;
using Torverex.Devices.Contracts.Internal.DeviceManagement;

namespace Sympholight.SetupTab.ProjectSetupTree.Controllers.ViewModel
{
    public class ScanLogic
    {
        #region Fields

        public ScanLogic(ControllersInProjectTreeVm vm)
        {
            _vm = vm;
            _scanCmd = new RelayCommand(ScanCmd_Executed, ScanCmd_CanExecute);
        }

        private readonly ControllersInProjectTreeVm _vm;

        private readonly ICommand _scanCmd;

        #endregion

        #region Public

        #region Properties

        public ICommand ScanCmd
        {
            get { return _scanCmd; }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Returns false at the first item that is not a controller or has IsScanAvailable false.
        /// An empty collection passes the loop and then fails the count check.
        /// </summary>
        private bool CanScan(ICollection<NetworkDeviceViewModel> devices)
        {
            foreach (var netDev in devices)
            {
                var controller = netDev as ControllerViewModel;
                if (controller == null || controller.IsScanAvailable == false)
                {
                    return false;
                }
            }

            return devices.Count > 0;
        }

        private bool ScanCmd_CanExecute(object obj)
        {
            var selection = _vm.SelectedDevices;
            var collection = selection;
            return CanScan(collection);
        }

        private void ScanCmd_Executed(object obj)
        {
            var selection = _vm.SelectedDevices;
            foreach (var netDev in selection)
            {
                var controller = netDev as ControllerViewModel;
                if (controller != null)
                {
                    var device = controller.ManagedDevice.SystemDevice;
                    foreach (var bus in device.BusInterfaces)
                    {
                        // Interfaces without a connection or bus are skipped. A controller with
                        // two DALI lines starts two scans, one per bus ID, and no scan starts when
                        // DaliManager is null.
                        if (bus.BusConnection?.Bus != null && bus.BusConnection.Bus.Type == DaliLineBus.Type)
                        {
                            _vm.DaliManager?.StartScanAtDaliLine(bus.BusConnection.Bus.ID);
                        }
                    }
                }
            }
        }

        #endregion

        #endregion
    }
}
