/*
 * Library tree of controller types that can be dragged or added into the project's controller
 * tree. Its items are built once from the project tree's controller type list, leaving out the
 * types in an optional filter list. A command adds the dragged or clicked type either under the
 * single selected project device or at the root, and another command opens the dialog for adding
 * several devices at once. The SelectedItem setter keeps the items' IsSelected flags in step with
 * the selection.
 */
using System.Linq;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Torverex.Devices.Contracts.Internal.Configuration.Types;
using Torverex.Devices.Contracts.Internal.DeviceManagement;
using Torverex.Devices.Interfaces.EBus.Topology;
using Torverex.Devices.Interfaces.Serial.Topology;
using Torverex.Devices.Interfaces.SymplTrace.Topology;
using Sympholight.Common.Behaviors;
using Sympholight.Common.Commands;
using Sympholight.SetupTab.ProjectSetupTree.Controllers.View;

namespace Sympholight.SetupTab.ProjectSetupTree.Controllers.ViewModel
{
    public class ControllerLibraryTreeVm : INotifyPropertyChanged, IDragSource
    {
        private ControllerTypeViewModel _selectedItem;
        private readonly ControllersInProjectTreeVm _parent;
        private readonly ISelectionManager _selectionManager;
        private int _amount;

        private ObservableCollection<ControllerTypeViewModel> _items;

        private readonly ICommand _addDummyDeviceToShowCmd;

        private readonly ICommand _openAddMultipleControllerConfDlgCmd;

        public ControllerLibraryTreeVm(ControllersInProjectTreeVm controllersInProjectTreeVm, ReadOnlyCollection<ISystemDeviceType> filterTypeList = null)
        {
            _selectionManager = controllersInProjectTreeVm.SelectionManager;
            _parent = controllersInProjectTreeVm;

            InitializeTree(controllersInProjectTreeVm.ControllerTypeList, controllersInProjectTreeVm.AttachedDevicesTypeList, filterTypeList);

            _addDummyDeviceToShowCmd = new RelayCommand(AddSelectedDummyControllerToShowCmd_Executed, AddSelectedDummyControllerToShowCmd_CanExecute);

            _openAddMultipleControllerConfDlgCmd = new RelayCommand(OpenAddMultipleControllerConfDlg, CanOpenAddMultipleControllerConfDlg);

            //Amount of Controllers
            Amount = 32;
        }

        /// <summary>
        /// Each item receives the full list of attached device types; the filter only hides
        /// controller types and does not affect which attached types are listed.
        /// </summary>
        private void InitializeTree(ReadOnlyCollection<ISystemDeviceType> objectTypes, ReadOnlyCollection<ISystemDeviceType> attachedDevicesTypes, ReadOnlyCollection<ISystemDeviceType> filterTypeList = null)
        {
            Items = new ObservableCollection<ControllerTypeViewModel>();

            for (var i = 0; i < objectTypes.Count; i++)
            {
                var isTypeHidden = false;
                var tempDeviceType = new ControllerTypeViewModel(_parent, objectTypes[i], attachedDevicesTypes);

                //collect devices hidden by the path
                if (filterTypeList != null)
                {
                    isTypeHidden = filterTypeList.Contains(tempDeviceType.DeviceType);
                }

                if (!isTypeHidden)
                {
                    Items.Add(tempDeviceType);
                }
            }
        }

        public ObservableCollection<ControllerTypeViewModel> Items
        {
            get => _items;
            private set => _items = value;
        }

        public ControllerTypeViewModel SelectedItem
        {
            get => _selectedItem;
            // The previous item is deselected before the new one is marked, so at most one item
            // shows IsSelected through this setter.
            set
            {
                if (!ReferenceEquals(value, _selectedItem))
                {
                    if (_selectedItem != null)
                    {
                        _selectedItem.IsSelected = false;
                    }

                    _selectedItem = value;
                    if (value != null)
                    { 
                        _selectedItem.IsSelected = true;
                    }
                    OnPropertyChanged();
                }
            }
        }

        public ControllersInProjectTreeVm ControllersInProjectVm => _parent;

        public int Amount
        {
            get => _amount;
            set
            {
                if (value != _amount)
                {
                    _amount = value;
                    OnPropertyChanged();
                }
            }
        }

        public ICommand AddDummyDeviceToShowCmd => _addDummyDeviceToShowCmd;

        public ICommand OpenAddMultipleControllerConfDlgCmd => _openAddMultipleControllerConfDlgCmd;

        /// <summary>
        /// The dialog is modal, owned by the main window and gets a new view model built from this
        /// library each time it opens.
        /// </summary>
        public void OpenAddMultipleControllerConfDlg(object obj)
        {
            var amountDlg = new AddMultipleControllerConfigurationDialog();
            amountDlg.DataContext = new AddMultipleControllerConfigurationViewModel(this);
            amountDlg.Topmost = true;
            amountDlg.Owner = Application.Current.MainWindow;
            amountDlg.WindowStartupLocation = WindowStartupLocation.CenterOwner;

            amountDlg.ShowDialog();
        }

        public bool CanOpenAddMultipleControllerConfDlg(object obj)
        {
            return true;
        }

        /// <summary>
        /// Decides whether a library entry may be added given the project selection. Null and
        /// TreeViewItem arguments are rejected, and a multi-selection allows only non-attached
        /// types. An empty selection allows anything, and a single selection is checked against
        /// that device's bus.
        /// </summary>
        private bool AddSelectedDummyControllerToShowCmd_CanExecute(object obj)
        {
            if (obj == null || (obj is TreeViewItem))
                return false; //PropertyViewModel are TreeView Items, and we want to avoid endless recursion here

            var controllerTypeVm = obj as ControllerTypeViewModel;
            if (controllerTypeVm != null)
            {
                var selected = _selectionManager.ControllerTreeSelection;

                if (selected.Count > 1)
                {
                    return !controllerTypeVm.IsAttachedDevice;
                }

                if (selected.Count == 0)
                {
                    return true; //ControllersInShowtree is empty
                }
                else if (selected.Count == 1)
                {
                    // A single selected element that is not a managed device always disables the
                    // command.
                    var controller = selected[0] as IManagedDevice;
                    if (controller != null)
                    {
                        // A bus-specific entry that has a parent is allowed when the last bus
                        // interface of the selected device's type is the matching master. Example:
                        // an eBus entry on a device whose last interface is the eBus master gives
                        // true. An attached RS-485 entry on that device falls through to the last
                        // branch and gives false.
                        if (controllerTypeVm.IsEbusController && (controllerTypeVm.Parent != null) && controller.DeviceType.BusInterfaces.ElementAt(controller.DeviceType.BusInterfaces.Count() - 1).Type.Name.Equals(EBusMasterBusInterface.BusInterfaceTypeName))
                        {
                            return true;
                        }
                        else if (controllerTypeVm.IsSymplTraceController && (controllerTypeVm.Parent != null) && controller.DeviceType.BusInterfaces.ElementAt(controller.DeviceType.BusInterfaces.Count() - 1).Type.Name.Equals(SymplTraceSensorBus.MasterBusInterfaceType.Name))
                        {
                            return true;
                        }
                        else if (controllerTypeVm.IsSerialRs485Controller && (controllerTypeVm.Parent != null) && controller.DeviceType.BusInterfaces.ElementAt(controller.DeviceType.BusInterfaces.Count() - 1).Type.Name.Equals(SerialRs485MasterBusInterface.Type.Name))
                        {
                            return true;
                        }
                        else if (!controllerTypeVm.IsAttachedDevice)
                        {
                            return true;
                        }
                    }

                    return false;
                }

                return false;
            }
            return false;
        }

        /// <summary>
        /// With exactly one project device selected, the new device is added relative to that
        /// device; with any other selection count it is added without a target.
        /// </summary>
        private void AddSelectedDummyControllerToShowCmd_Executed(object obj)
        {
            var structureDevice = obj as ControllerTypeViewModel;

            if (structureDevice != null)
            {
                var selected = _selectionManager.ControllerTreeSelection;
                if (selected.Count == 1)
                {
                    _parent.AddDummyControllerToShow(structureDevice, selected[0]);
                }
                else
                {
                    _parent.AddDummyControllerToShow(structureDevice);
                }
            }
        }

        #region notify changed infrastructure

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion

        #region IDragSource

        /// <summary>
        /// Dragging is possible only while an item is selected, and it always copies the entry
        /// rather than moving it.
        /// </summary>
        public DragDropEffects GetDragEffects()
        {
            return _selectedItem == null ? DragDropEffects.None : DragDropEffects.Copy;
        }

        public object GetData()
        {
            // The drag payload is the selected library entry under the DeviceTypeData format.
            return new DataObject(DragData.DeviceTypeData, _selectedItem);
        }

        #endregion

    }
}
