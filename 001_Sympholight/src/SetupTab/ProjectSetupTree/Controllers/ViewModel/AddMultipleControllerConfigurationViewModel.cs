/*
 * Backs the dialog that adds several copies of one controller or endpoint type at once. The item
 * list copies the library tree's items and adds one entry per distinct attached device type, and
 * the preselection follows the library's own selection. When the command runs, the project tree's
 * current selection decides the path. With exactly one selected managed interface and a compatible
 * endpoint type, the new devices are wired onto that interface's bus; otherwise they are created
 * at the project root. Both paths record their commands inside one undo transaction, and they log
 * exceptions instead of rethrowing them.
 */
using System.Collections.Generic;
using System.Linq;
using System;
using System.Collections.ObjectModel;
using System.Runtime.CompilerServices;
using ActiproSoftware.Windows.Extensions;
using Torverex.Devices.Configuration;
using Torverex.Devices.Contracts.Internal.Configuration.Descriptors;
using Torverex.Devices.Contracts.Internal.Configuration.Types;
using Torverex.Devices.Contracts.Internal.DeviceManagement;
using Torverex.Devices.Interfaces.EBus.Topology;
using Torverex.Devices.Interfaces.Serial.Topology;
using Torverex.Devices.Interfaces.SymplTrace.Topology;
using log4net;
using Sympholight.Common;
using Sympholight.Common.Commands;
using Sympholight.Commands.Devices;
using Sympholight.SetupTab.ProjectSetupTree.Controllers.View;

namespace Sympholight.SetupTab.ProjectSetupTree.Controllers.ViewModel
{
    public class AddMultipleControllerConfigurationViewModel : NotifyChangeBase
    {
        private readonly ControllerLibraryTreeVm _controllerLibraryTreeVm;
        /// <summary>
        /// Initial count shown in the dialog. The setter caps it at MaxControllers, and the command
        /// stays disabled while it is 0.
        /// </summary>
        private uint _amount = 2;
        private ControllerTypeViewModel _selectedItem;
        private readonly ObservableCollection<ControllerTypeViewModel> _items;

        private string _startIp = "10.1.0.1";
        private string _subnetMask = "255.255.0.0";
        private uint _startUniverse = 1;

        public AddMultipleControllerConfigurationViewModel(ControllerLibraryTreeVm controllerLibraryTreeVm)
            : base(null)
        {
            _controllerLibraryTreeVm = controllerLibraryTreeVm;
            _items = new ObservableCollection<ControllerTypeViewModel>();
            InitialiseItems(controllerLibraryTreeVm);

            // RelayCommand uses CanAddAmountOfControllers to enable the button, and the execute
            // path checks the same condition again before doing anything.
            AddMultipleControllersCmd = new RelayCommand(AddAmountOfControllers, CanAddAmountOfControllers);
        }

        /// <summary>
        /// Upper limit enforced by the Amount setter, so setting 65 throws.
        /// </summary>
        public static int MaxControllers { get; } = 64;

        private bool CanAddAmountOfControllers(object arg)
        {
            return SelectedItem != null && Amount > 0;
        }

        private void AddAmountOfControllers(object obj)
        {
            AddAmountOfControllers();
        }

        private void AddAmountOfControllers()
        {
            if (SelectedItem != null && Amount > 0)
            {
                // This count is read once and checked together with the first selected element
                // below; any selection count other than 1 sends the devices to the root.
                int selectionCount = _controllerLibraryTreeVm.ControllersInProjectVm.SelectionManager.ControllerTreeSelection.Count;

                // Bus type used only when AddDeviceToInterface has to create a new bus because the
                // selected interface has no bus connection yet.
                BusType addingControllerBusType = null;

                if (SelectedItem != null) //The new controller to be added. Only endpoints can be added here
                {
                    if (SelectedItem.IsEbusController)
                    {
                        addingControllerBusType = EBusBus.Type;
                    }
                    else if (SelectedItem.IsSymplTraceController)
                    {
                        addingControllerBusType = SymplTraceSensorBus.Type;
                    }
                    else if (SelectedItem.IsSerialRs485Controller)
                    {
                        addingControllerBusType = SerialRs485Bus.Type;
                    }
                }

                IManagedInterface controllerInterface = null;
                if (_controllerLibraryTreeVm.ControllersInProjectVm.SelectionManager.ControllerTreeSelection.Count > 0)
                {
                    // The cast yields null when the first selected element is not a managed
                    // interface, and that also leads to a root add.
                    controllerInterface = _controllerLibraryTreeVm.ControllersInProjectVm.SelectionManager.ControllerTreeSelection[0] as IManagedInterface;
                }

                if (controllerInterface == null || selectionCount != 1)
                {
                    //Add Endpoints or Controllers to root
                    AddDeviceToSelectedProject();
                }
                else //Add Controllers or Endpoints to a interface, which need to be maintained
                {
                    // Two gates apply: the type must be one of the system model's endpoint types,
                    // and its bus interface must pair with a master interface on the selected
                    // controller's type. A non-endpoint type or a mismatched bus falls back to a
                    // root add.
                    if (_controllerLibraryTreeVm.ControllersInProjectVm.SystemModel.EndpointDeviceTypes.Contains(SelectedItem.DeviceType) && HasMatchingBusInterfaces(controllerInterface.DeviceType.BusInterfaces,
                            SelectedItem.BusInterfaceDescriptor))
                    {
                        AddDeviceToInterface(controllerInterface, addingControllerBusType);
                    }
                    else
                    {
                        AddDeviceToSelectedProject();
                    }
                }
            }
        }

        /// <summary>
        /// Reports whether the selected item's bus interface is the endpoint side of a bus on which
        /// the controller's type offers the master side. The three bus families are eBus,
        /// SymplTrace sensor and serial RS-485, and a pair matches only within the same family.
        /// </summary>
        private static bool HasMatchingBusInterfaces(IEnumerable<IBusInterfaceDescriptor> dragBusInterfaceDescriptors, IBusInterfaceDescriptor selectedItemBusInterfaceDescriptor)
        {
            var controllerInterfaceIsEbusMaster = false;
            var selectedItemInterfaceIsEbus = false;
            var controllerInterfaceIsSymplTraceMaster = false;
            var selectedItemInterfaceIsSymplTrace = false;
            var controllerInterfaceIsRs485Master = false;
            var selectedItemInterfaceIsRs485 = false;

            // The loop stops at the first master descriptor of any of the three kinds, so the
            // controller is classified by its earliest master interface only.
            foreach (var busInterfaceDescriptor in dragBusInterfaceDescriptors)
            {
                if (busInterfaceDescriptor.Type.Equals(EBusBus.MasterRole.InterfaceType))
                {
                    controllerInterfaceIsEbusMaster = true;
                    break;
                }

                if (busInterfaceDescriptor.Type.Equals(SymplTraceSensorBus.MasterBusInterfaceType))
                {
                    controllerInterfaceIsSymplTraceMaster = true;
                    break;
                }

                if (busInterfaceDescriptor.Type.Equals(SerialRs485Bus.MasterRole.InterfaceType))
                {
                    controllerInterfaceIsRs485Master = true;
                    break;
                }
            }

            // The endpoint side is a single descriptor, so at most one of the three flags is set
            // here.
            if (selectedItemBusInterfaceDescriptor.Type.Equals(EBusBus.EndpointRole.InterfaceType))
            {
                selectedItemInterfaceIsEbus = true;
            }
            else if (selectedItemBusInterfaceDescriptor.Type.Equals(SymplTraceSensorBus.SlaveBusInterfaceType))
            {
                selectedItemInterfaceIsSymplTrace = true;
            }
            else if (selectedItemBusInterfaceDescriptor.Type.Equals(SerialRs485Bus.EndpointRole.InterfaceType))
            {
                selectedItemInterfaceIsRs485 = true;
            }

            // Example: a controller type whose descriptors include an eBus master, paired with an
            // item whose descriptor is the eBus endpoint role, gives true; the same controller
            // with an RS-485 endpoint item gives false.
            return (controllerInterfaceIsEbusMaster && selectedItemInterfaceIsEbus) ||
                   (controllerInterfaceIsSymplTraceMaster && selectedItemInterfaceIsSymplTrace) ||
                   (controllerInterfaceIsRs485Master && selectedItemInterfaceIsRs485);
        }

        /// <summary>
        /// Creates Amount devices of the selected type directly in the system model, without any
        /// bus wiring. It does nothing when the system model or the selected device type is
        /// missing.
        /// </summary>
        private void AddDeviceToSelectedProject()
        {
            if (_controllerLibraryTreeVm?.ControllersInProjectVm?.SystemModel != null)
            {
                if (SelectedItem?.DeviceType != null)
                {
                    try
                    {
                        // The transaction groups the recorded commands into one undo step,
                        // labelled for example "3x " followed by the item's display name.
                        using (_controllerLibraryTreeVm.ControllersInProjectVm.UndoRedoManager.CreateTransaction($"{Amount}x {SelectedItem.DisplayName}", "Cancelled drag&drop of amount of Controller to Show Setup Tree"))
                        {
                            // A single command creates all devices; the count is passed rather
                            // than issuing Amount separate commands.
                            _controllerLibraryTreeVm.ControllersInProjectVm.UndoRedoManager.RecordCommand(new CreateDevicesCommand(_controllerLibraryTreeVm.ControllersInProjectVm.SystemModel, SelectedItem.DeviceType, focus: ApplicationConstants.FocusSetup, count: (uint)Amount));
                        }
                    }
                    catch (Exception ex)
                    {
                        LogManager.GetLogger(nameof(AddMultipleControllerConfigurationViewModel), nameof(AddMultipleControllerConfigurationViewModel)).Error(nameof(AddDeviceToSelectedProject), ex);
                    }
                }
            }
        }

        private void AddDeviceToInterface(IManagedInterface controllerInterface, BusType busType)
        {
            // IDs are generated up front so that later commands in the same transaction can refer
            // to the bus and endpoints before those objects exist.
            var newBusId = Guid.NewGuid();
            var newEndpointIds = new Guid[Amount];

            for (var i = 0; i < Amount; i++)
            {
                newEndpointIds[i] = Guid.NewGuid();
            }

            var systemDevice = controllerInterface.SystemDevice;
            // The bus interface type is taken from the last descriptor of the controller's type,
            // and the matching sole interface on the system device is the one the endpoints attach
            // to.
            var interfaceType = controllerInterface.DeviceType.BusInterfaces.ElementAt(controllerInterface.DeviceType.BusInterfaces.Count() - 1).Type;
            var targetInterface = systemDevice.FindSoleInterface(interfaceType);

            try
            {
                using (_controllerLibraryTreeVm.ControllersInProjectVm.UndoRedoManager.CreateTransaction($"{Amount}x {SelectedItem.DisplayName}", "Cancelled drag&drop of amount of Controller to Show Setup Tree"))
                {
                    // An interface that is already connected keeps its bus, so the pre-generated
                    // bus ID is replaced by the existing one and no bus is created.
                    if (targetInterface?.BusConnection != null)
                    {
                        newBusId = targetInterface.BusConnection.Bus.ID;
                    }
                    else
                    {
                        // The controller's system device ID is the device side of the connect
                        // command, and its interface type comes from the selected item's parent
                        // entry. The bus is created first so that this connect can find it.
                        var oldBusId = systemDevice.ID;
                        _controllerLibraryTreeVm.ControllersInProjectVm.UndoRedoManager.RecordCommand(new CreateBusCommand(_controllerLibraryTreeVm.ControllersInProjectVm.SystemModel, busType, ApplicationConstants.FocusSetup, newBusId));
                        _controllerLibraryTreeVm.ControllersInProjectVm.UndoRedoManager.RecordCommand(new ConnectBusInterfaceCommand(_controllerLibraryTreeVm.ControllersInProjectVm.SystemModel, SelectedItem.Parent.BusInterfaceDescriptor.Type, oldBusId, newBusId, ApplicationConstants.FocusSetup));
                    }

                    // All endpoints are created in one command with the pre-generated IDs; each
                    // one is connected afterwards, because connecting needs the device to exist.
                    _controllerLibraryTreeVm.ControllersInProjectVm.UndoRedoManager.RecordCommand(new CreateDevicesCommand(_controllerLibraryTreeVm.ControllersInProjectVm.SystemModel, SelectedItem.DeviceType, newEndpointIds, null, ApplicationConstants.FocusSetup));

                    // Example: with Amount = 3 and no existing bus, the transaction holds a bus
                    // creation, a controller connect, one device creation and three endpoint
                    // connects.
                    for (var i = 0; i < Amount; i++)
                    {
                        _controllerLibraryTreeVm.ControllersInProjectVm.UndoRedoManager.RecordCommand(new ConnectBusInterfaceCommand(_controllerLibraryTreeVm.ControllersInProjectVm.SystemModel, SelectedItem.BusInterfaceDescriptor.Type, newEndpointIds[i], newBusId, ApplicationConstants.FocusSetup));
                    }
                }
            }
            catch (Exception ex)
            {
                LogManager.GetLogger(nameof(AddMultipleControllerConfigurationViewModel), nameof(AddMultipleControllerConfigurationViewModel)).Error(nameof(AddDeviceToInterface), ex);
            }
        }

        public RelayCommand AddMultipleControllersCmd { get; }

        private void InitialiseItems(ControllerLibraryTreeVm library)
        {
            // The library's items come first, and the attached device types are appended after
            // them below.
            Items.AddRange(library.Items);

            // Keyed by device type so that an attached type shared by several controller types is
            // listed once; the first occurrence wins.
            var attachedDevices = new System.Collections.Generic.Dictionary<ISystemDeviceType, ControllerTypeViewModel>();

            for (var i = 0; i < Items.Count; i++)
            {
                for (var j = 0; j < Items[i].AttachedDevices.Count; j++)
                {
                    if (!attachedDevices.ContainsKey(Items[i].AttachedDevices[j].DeviceType))
                    {
                        attachedDevices.Add(Items[i].AttachedDevices[j].DeviceType, Items[i].AttachedDevices[j]);
                    }
                }
            }

            Items.AddRange(attachedDevices.Values);

            // A library selection is mapped by device type to the matching entry in this list;
            // without a library selection the first item is preselected.
            SelectedItem = library.SelectedItem != null
                ? GetSelectedItemBy(library.SelectedItem.DeviceType)
                : Items[0];
        }

        /// <summary>
        /// Returns the first item whose device type equals the given one, or the first item when
        /// none matches.
        /// </summary>
        private ControllerTypeViewModel GetSelectedItemBy(ISystemDeviceType deviceType)
        {
            for (var i = 0; i < Items.Count; i++)
            {
                if (Items[i].DeviceType.Equals(deviceType))
                {
                    return Items[i];
                }
            }

            return Items[0];
        }

        public ControllerTypeViewModel SelectedItem
        {
            get => _selectedItem;
            set
            {
                // Reference comparison, so only a different instance raises PropertyChanged.
                if (!ReferenceEquals(_selectedItem, value))
                {
                    _selectedItem = value;
                    OnPropertyChanged();
                }
            }
        }

        public ObservableCollection<ControllerTypeViewModel> Items => _items;

        public uint Amount
        {
            get => _amount;
            set
            {
                // Values above MaxControllers are rejected with an exception instead of being
                // clamped; 0 is accepted but disables the command.
                if (value > MaxControllers)
                {
                    throw new ArgumentOutOfRangeException(nameof(Amount), $"Maximum amount of endpoints created via {nameof(AddMultipleControllerConfigurationDialog)} can not exceed the value {MaxControllers}.");
                }

                if (_amount != value)
                {
                    _amount = value;
                    OnPropertyChanged();
                }
            }
        }

        public string StartIp
        {
            get => _startIp;
            set
            {
                if (_startIp != value)
                {
                    _startIp = value;
                    OnPropertyChanged();
                }
            }
        }

        public string SubnetMask
        {
            get => _subnetMask;
            set
            {
                if (_subnetMask != value)
                {
                    _subnetMask = value;
                    OnPropertyChanged();
                }
            }
        }

        public uint StartUniverse
        {
            get => _startUniverse;
            set
            {
                if (_startUniverse != value)
                {
                    _startUniverse = value;
                    OnPropertyChanged();
                }
            }
        }
    }
}
