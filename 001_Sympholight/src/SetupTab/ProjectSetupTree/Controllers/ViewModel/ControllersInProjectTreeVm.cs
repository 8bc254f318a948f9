/*
 * Keeps a WPF tree of network controllers and their attached endpoint devices in step with a
 * devices manager and the system model, and turns tree actions such as adding, moving or replacing
 * a device into commands recorded on the undo/redo manager. Controller view models sit in one
 * observable collection that always holds a fixed node for endpoints with no known controller, and
 * two dictionaries map each managed device to its view model so change events can find, move or
 * drop it. The devices manager, system model and selection manager must be assigned before
 * Activate, which subscribes to their events and reconciles the tree; Deactivate removes those
 * subscriptions, and a show-file load runs Deactivate before loading and Activate after it.
 * Device-manager change events are marshalled to the dispatcher before the collections are
 * touched, and selection flows both ways between SelectedDevices and the selection manager, with
 * two flags stopping each direction from echoing the other.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using ICommand = System.Windows.Input.ICommand;
using log4net;
using Torverex.Contracts.Internal;
using Torverex.Contracts.Internal.EventArgs;
using Torverex.Contracts.Internal.ShowManagement.Persistence;
using Torverex.Devices.Configuration.Descriptors;
using Torverex.Devices.Configuration;
using Torverex.Devices.Contracts.Internal.Configuration;
using Torverex.Devices.Contracts.Internal.Configuration.Attributes;
using Torverex.Devices.Contracts.Internal.Configuration.Types;
using Torverex.Devices.Contracts.Internal.DeviceManagement;
using Torverex.Devices.Contracts.Internal.Interfaces.EBus;
using Torverex.Devices.Contracts.Internal.Interfaces.Protocols.TiUsb.Management;
using Torverex.Devices.Contracts.Internal.Interfaces.SymplTrace;
using Torverex.Devices.Contracts.Internal.Enet.Management;
using Torverex.Devices.Description;
using Torverex.Devices.ENet.Management;
using Torverex.Devices.Interfaces.EBus.Topology;
using Torverex.Devices.Contracts.Internal.Interfaces.Protocols.ENet.Management;
using Torverex.Devices.Interfaces.Protocols.ENet.Topology;
using Torverex.Devices.Interfaces.Protocols.MDns.Topology;
using Torverex.Devices.Interfaces.Protocols.TiUsb.Topology;
using Torverex.Devices.Interfaces.Serial.Topology;
using Torverex.Devices.Interfaces.SymplTrace;
using Torverex.Devices.Interfaces.SymplTrace.Topology;
using Torverex.VideoInput.Contracts.DeviceManagement;
using Sympholight.Commands;
using Sympholight.Commands.Devices;
using Sympholight.Commands.Transaction;
using Sympholight.Common;
using Sympholight.Common.Commands;
using Sympholight.Editor;
using SympholightCore.DaliSL;
using SympholightCore.Modbus;

namespace Sympholight.SetupTab.ProjectSetupTree.Controllers.ViewModel
{
    /// <summary>
    /// Change notifications go through NotifyChangeBase's OnPropertyChanged and SetProperty with
    /// property names passed as string literals, so renaming a bound property also means updating
    /// those literals here.
    /// </summary>
    public sealed class ControllersInProjectTreeVm : NotifyChangeBase
    {
        /// <summary>
        /// Failures while recording commands are logged through this logger and swallowed, so the
        /// callers of the add, move and replace methods never see an exception from them.
        /// </summary>
        private readonly ILog _logger = LogManager.GetLogger(typeof(ControllersInProjectTreeVm).Name);
        /// <summary>
        /// One view model per endpoint managed device; the add paths check these keys to skip
        /// duplicates, and the remove and clear paths use the map to find the view model to
        /// deactivate and detach from its parent's Children.
        /// </summary>
        private readonly Dictionary<IManagedDevice, AttachedDeviceViewModel> _attachedDevices = new Dictionary<IManagedDevice, AttachedDeviceViewModel>();
        private readonly BootloaderLogic _bootloaderLogic;
        /// <summary>
        /// Backing list for the tree's top level; it receives the unassigned-endpoints node in the
        /// constructor and every clear path re-adds that node, which is why CounterText subtracts
        /// one from its count.
        /// </summary>
        private readonly ObservableCollection<NetworkDeviceViewModel> _controllers;
        private readonly OpenWebInterfaceLogic _openWebInterfaceLogic;
        private readonly RemoveDeviceLogic _removeDeviceLogic;
        private readonly ResetDeviceLogic _resetDeviceLogic;
        private readonly RestartDeviceLogic _restartDeviceLogic;
        private readonly ScanLogic _scanLogic;
        private readonly UnassignLogic _unassignLogic;
        private readonly UpdateFirmwareLogic _updateFirmwareLogic;
        /// <summary>
        /// Fallback parent for endpoints whose connected controller has no view model in the tree;
        /// its Children are emptied whenever the whole tree is cleared.
        /// </summary>
        private readonly UnassignedEndpointsVm _unassignedEndpoints;
        private Torverex.Devices.Contracts.Internal.DeviceManagement.IDevicesManager _devicesManager;
        private bool _isAutoReplaceModeEnabled;
        private bool _isIdentifyEnabled;
        /// <summary>
        /// True only while OnTreeSelectionChanged is pushing the tree selection into the selection
        /// manager, so the collection-changed handler that fires in response does not write the
        /// same selection back.
        /// </summary>
        private bool _isJustUpdatingSelection;
        private bool _isLinkInterfacesEnabled;
        /// <summary>
        /// True only while the selection manager's selection is being applied to the tree, so
        /// OnTreeSelectionChanged, if triggered by the IsSelected changes made meanwhile, does
        /// nothing.
        /// </summary>
        private bool _isTreeSelectionInProcess;
        private ISelectionManager _selectionManager;
        private ISystemModel _systemModel;
        private int _visibleControllers;
        private string _filter;
        private ISympholightConfigurationInternal _sympholightConfiguration;
        private IShowFileManager _showFileManager;
        /// <summary>
        /// Remembers whether the tree was active when a show load started, so the finish-load
        /// handler reactivates it only in that case.
        /// </summary>
        private bool _wasActive;
        /// <summary>
        /// Maps controller managed devices to their view models; only devices whose IsShowElement
        /// is true are added, and FindParentController and the selection handler look controllers
        /// up here.
        /// </summary>
        private readonly Dictionary<IManagedDevice, ControllerViewModel> _attachedControllers = new Dictionary<IManagedDevice, ControllerViewModel>();
        /// <summary>
        /// Read-only wrapper over _controllers, exposed so outside code can read but not change the
        /// top-level list.
        /// </summary>
        private readonly ReadOnlyObservableCollection<NetworkDeviceViewModel> _displayedControllers;
        /// <summary>
        /// Default collection view over _controllers; filtering and custom sorting are applied to
        /// this view, not to the list itself.
        /// </summary>
        private readonly ICollectionView _filteredControllers;
        private IExternalDaliManager _daliManager;
        private ExternalModbusManager _modbusManager;
        /// <summary>
        /// Must be assigned before ReplaceDevice reaches its video-capture check, because that
        /// check reads its Type and AttributeIdentifier.
        /// </summary>
        private Torverex.VideoInput.Contracts.DeviceManagement.IVideoSourceCaptureDeviceBusInterface _videoSourceCaptureDeviceBusInterface;
        private LayoutEditor _layoutEditor;
        private readonly ICommand _renameCmd;
        private ObservableCollection<NetworkDeviceViewModel> _selectedDevices;
        private IPathHelper _pathHelper;
        private ICommandManager _undoRedoManager;
        private bool _isActive;
        private readonly ICommand _cancelFilter;

        /// <summary>
        /// The dispatcher wrapper is optional and goes to the base class; the handlers below use it
        /// to run their work asynchronously on the UI dispatcher.
        /// </summary>
        public ControllersInProjectTreeVm(IDispatcherWrapper dispatcherWrapper = null)
            : base(dispatcherWrapper)
        {
            _controllers = new ObservableCollection<NetworkDeviceViewModel>();
            _unassignedEndpoints = new UnassignedEndpointsVm();
            // The unassigned node is added before anything else, so it is present even when no
            // controller exists.
            _controllers.Add(_unassignedEndpoints);
            // For an ObservableCollection the default view is a ListCollectionView, which is what
            // allows the casts used for CustomSort here and for Count in CounterText.
            _filteredControllers = CollectionViewSource.GetDefaultView(_controllers);
            _displayedControllers = new ReadOnlyObservableCollection<NetworkDeviceViewModel>(_controllers);
            // Any add or remove on the top-level list refreshes the device counter text.
            _controllers.CollectionChanged += ControllersOnCollectionChanged;
            ((ListCollectionView)ControllerView).CustomSort = new DeviceComparer();
            SelectedDevices = new ObservableCollection<NetworkDeviceViewModel>();
            // Each helper gets this view model so its command can read the current selection and
            // managers; the corresponding command properties below only hand out the helpers'
            // commands.
            _resetDeviceLogic = new ResetDeviceLogic(this);
            _removeDeviceLogic = new RemoveDeviceLogic(this);
            _openWebInterfaceLogic = new OpenWebInterfaceLogic(this);
            _updateFirmwareLogic = new UpdateFirmwareLogic(this);
            _scanLogic = new ScanLogic(this);
            _bootloaderLogic = new BootloaderLogic(this);
            _unassignLogic = new UnassignLogic(this);
            _restartDeviceLogic = new RestartDeviceLogic(this);
            // Rename is bound to F2 with no modifier and is enabled only through CanRename, which
            // requires exactly one selected item.
            _renameCmd = new UIRelayCommand(UiCommands.RenameItem.Text, RenameExecuted, CanRename, Key.F2, ModifierKeys.None);
            _cancelFilter = new RelayCommand(CancelFilterExecuted);
        }

        /// <summary>
        /// Reads straight from the system model, so SystemModel must be assigned before the view
        /// binds to this list or to AttachedDevicesTypeList.
        /// </summary>
        public ReadOnlyCollection<ISystemDeviceType> ControllerTypeList
        {
            get { return _systemModel.ControllerDeviceTypes; }
        }

        public ReadOnlyCollection<ISystemDeviceType> AttachedDevicesTypeList
        {
            get { return _systemModel.EndpointDeviceTypes; }
        }

        public ReadOnlyObservableCollection<NetworkDeviceViewModel> ControllerCollection
        {
            get { return _displayedControllers; }
        }

        public ICollectionView ControllerView
        {
            get { return _filteredControllers; }
        }

        public IExternalDaliManager DaliManager
        {
            get { return _daliManager; }
            set { _daliManager = value; }
        }

        public ExternalModbusManager ModbusManager
        {
            get { return _modbusManager; }
            set { _modbusManager = value; }
        }

        public Torverex.Devices.Contracts.Internal.DeviceManagement.IDevicesManager DevicesManager
        {
            get { return _devicesManager; }
            set { _devicesManager = value; }
        }

        public Torverex.VideoInput.Contracts.DeviceManagement.IVideoSourceCaptureDeviceBusInterface VideoSourceCaptureDeviceBusInterface
        {
            get { return _videoSourceCaptureDeviceBusInterface; }
            set { _videoSourceCaptureDeviceBusInterface = value; }
        }

        public ICommand EnterBootloaderCmd
        {
            get { return _bootloaderLogic.EnterBootloaderCmd; }
        }

        public ICommand ExitBootloaderCmd
        {
            get { return _bootloaderLogic.ExitBootloaderCmd; }
        }

        public bool IsAutoReplaceModeEnabled
        {
            get { return _isAutoReplaceModeEnabled; }
            // Writes the new value through to the configuration, so SympholightConfiguration must
            // be non-null whenever this value actually changes; the equality guard makes repeated
            // sets with the same value do nothing.
            set
            {
                if (_isAutoReplaceModeEnabled != value)
                {
                    _isAutoReplaceModeEnabled = value;
                    SympholightConfiguration.IsAutomaticNodeReplacementEnabled = _isAutoReplaceModeEnabled;
                    OnPropertyChanged("IsAutoReplaceModeEnabled");
                }
            }
        }

        public bool IsIdentifyEnabled
        {
            get { return _isIdentifyEnabled; }
            // The identify mode is applied to the selected devices before the field is stored and
            // the change is raised, so bindings see the new value only after the devices have been
            // switched.
            set
            {
                if (_isIdentifyEnabled != value)
                {
                    OnIdentifyModeChanged(value);
                    SetProperty(ref _isIdentifyEnabled, value, "IsIdentifyEnabled");
                }
            }
        }

        /// <summary>
        /// Read live from the devices manager; the view is told to re-read it by
        /// OnDevicesManagerChanged and at the end of UpdateControllers.
        /// </summary>
        public bool IsMuted
        {
            get { return _devicesManager.IsMuted; }
        }

        public bool IsLinkInterfacesEnabled
        {
            get { return _isLinkInterfacesEnabled; }
            set { SetProperty(ref _isLinkInterfacesEnabled, value, "IsLinkInterfacesEnabled"); }
        }

        public LayoutEditor LayoutEditor
        {
            get { return _layoutEditor; }
            set { _layoutEditor = value; }
        }

        public ICommand OpenWebInterfaceCmd
        {
            get { return _openWebInterfaceLogic.OpenWebInterfaceCmd; }
        }

        public ICommand RemoveControllerCmd
        {
            get { return _removeDeviceLogic.RemoveCommand; }
        }

        public ICommand RenameCmd
        {
            get { return _renameCmd; }
        }

        public ICommand ResetCmd
        {
            get { return _resetDeviceLogic.ResetCommand; }
        }

        public ICommand RestartDeviceCmd
        {
            get { return _restartDeviceLogic.RestartDeviceCmd; }
        }

        public ICommand ScanCmd
        {
            get { return _scanLogic.ScanCmd; }
        }

        public ObservableCollection<NetworkDeviceViewModel> SelectedDevices
        {
            get
            {
                return _selectedDevices;
            }
            // Replacing the collection raises no change notification; selection code, CanRename
            // and identify mode all read whichever instance is current.
            set
            {
                _selectedDevices = value;
            }
        }

        public ISelectionManager SelectionManager
        {
            get
            {
                return _selectionManager;
            }
            set
            {
                // The selection subscription is moved only while active, because Activate adds it
                // and Deactivate removes it; when inactive the next Activate subscribes the new
                // manager.
                if (_selectionManager != null && IsActive)
                    _selectionManager.ControllerTreeSelection.CollectionChanged -= OnControllerControlSelectionCollectionChanged;
                _selectionManager = value;
                if (_selectionManager != null && IsActive)
                    _selectionManager.ControllerTreeSelection.CollectionChanged += OnControllerControlSelectionCollectionChanged;
            }
        }

        public ISympholightConfigurationInternal SympholightConfiguration
        {
            get { return _sympholightConfiguration; }
            set
            {
                // Detach from the previous configuration first so its change events no longer
                // reach this view model.
                if (_sympholightConfiguration != null)
                    _sympholightConfiguration.PropertyChanged -= OnSympholightConfigurationOnPropertyChanged;

                _sympholightConfiguration = value;

                if (_sympholightConfiguration != null)
                {
                    // Copies the stored setting through the property setter, which writes the same
                    // value back to the configuration and raises the change; only then is the
                    // change handler attached.
                    IsAutoReplaceModeEnabled = _sympholightConfiguration.IsAutomaticNodeReplacementEnabled;
                    _sympholightConfiguration.PropertyChanged += OnSympholightConfigurationOnPropertyChanged;
                }
            }
        }

        public IPathHelper PathHelper
        {
            get { return _pathHelper; }
            set { _pathHelper = value; }
        }

        public ISystemModel SystemModel
        {
            get { return _systemModel; }
            set { _systemModel = value; }
        }

        public ICommand UnassignCmd
        {
            get { return _unassignLogic.UnassignCmd; }
        }

        public ICommandManager UndoRedoManager
        {
            get { return _undoRedoManager; }
            set { _undoRedoManager = value; }
        }

        public ICommand UpdateFirmware
        {
            get { return _updateFirmwareLogic.UpdateFirmware; }
        }

        public int VisibleControllers
        {
            get { return _visibleControllers; }
            set
            {
                if (value != _visibleControllers)
                {
                    _visibleControllers = value;
                    OnPropertyChanged("VisibleControllers");
                }
            }
        }

        public string Filter
        {
            get { return _filter; }
            set
            {
                // Assigning the predicate to the view makes it re-evaluate every item, so each
                // filter change refilters the whole tree; CounterText is raised too because the
                // visible count depends on it.
                if (value != _filter)
                {
                    _filter = value;
                    ControllerView.Filter = FilterControllers;
                    OnPropertyChanged("Filter");
                    OnPropertyChanged("CounterText");
                }
            }
        }

        public string CounterText
        {
            get
            {
                // Example: four controllers plus the unassigned node, with the filter hiding one
                // controller; the view holds four items, the unassigned node is among them, so
                // showCount is 3.
                var showCount = ((ListCollectionView)ControllerView).Count;
                if (ControllerView.Contains(_unassignedEndpoints))
                    showCount -= 1;
                // The unassigned node is always in _controllers, so one is subtracted; in the
                // example _controllers has five entries and allCount is 4.
                var allCount = _controllers.Count - 1;
                // The plural suffix is added unless the total is exactly one.
                return string.Format("{0}/{1}", showCount, allCount) +
                       (allCount != 1 ? "s" : "") + " of devices";
            }
        }

        public bool IsActive
        {
            get { return _isActive; }
            private set { _isActive = value; }
        }

        public ICommand CancelFilter
        {
            get { return _cancelFilter; }
        }

        public IShowFileManager ShowFileManager
        {
            get { return _showFileManager; }
            set
            {
                // Moves the load handlers from the old show file manager to the new one, so only
                // one manager can deactivate and reactivate this tree.
                if (_showFileManager != null)
                {
                    _showFileManager.PrepareLoad -= OnPrepareLoad;
                    _showFileManager.FinishLoad -= OnShowFileManagerFinishLoad;
                }
                _showFileManager = value;
                if (_showFileManager != null)
                {
                    _showFileManager.PrepareLoad += OnPrepareLoad;
                    _showFileManager.FinishLoad += OnShowFileManagerFinishLoad;
                }
            }
        }

        /// <summary>
        /// Preconditions: DevicesManager, SystemModel and SelectionManager must be assigned,
        /// otherwise an InvalidOperationException is thrown; a second call while active does
        /// nothing.
        /// </summary>
        public void Activate()
        {
            if (!IsActive)
            {
                // The devices manager is checked and subscribed first, then the tree is reconciled
                // with its current controllers and endpoints before the system model and selection
                // subscriptions are added.
                if (_devicesManager != null)
                {
                    SubscribeDevicesManagerEvents();
                    UpdateControllers();
                    UpdateControllers();
                    UpdateEndpoints();
                }
                else
                {
                    throw new InvalidOperationException("DeviceManager was null. An instance must be provided via the " +
                                                        "DeviceManager property before calling Activate().");
                }

                if (_systemModel == null)
                {
                    throw new InvalidOperationException("SystemModel was null. An instance must be provided via the " +
                                                        "SystemModel property before calling Activate().");
                }
                // UpdateEnded triggers a reconcile, Cleared empties the tree, and DeviceConnected
                // re-parents endpoints after bus connections change.
                _systemModel.UpdateEnded += OnSystemModelOnLoaded;
                _systemModel.Cleared += OnSystemModelCleared;
                _systemModel.DeviceConnected += OnConnectionChanged;

                if (SelectionManager == null)
                {
                    throw new InvalidOperationException("SelectionManager was null. An instance must be provided via the " +
                                                        "SelectionManager property before calling Activate().");
                }
                SelectionManager.ControllerTreeSelection.CollectionChanged += OnControllerControlSelectionCollectionChanged;

                // Reapplies the stored identify mode to the currently selected devices, since
                // Deactivate switched notifications off for them.
                OnIdentifyModeChanged(_isIdentifyEnabled);
                // The flag is set last, so the SelectionManager setter does not subscribe again
                // while Activate is still running.
                _isActive = true;
            }
        }

        /// <summary>
        /// Detaches the endpoint from its current parent node and attaches it to the first
        /// controller node whose managed device wraps the given live device; the search stops at
        /// that first match.
        /// </summary>
        public void MoveEndpointToNewParent(AttachedDeviceViewModel endpoint, ILiveDevice parent)
        {
            endpoint.Parent.Children.Remove(endpoint);
            foreach (NetworkDeviceViewModel controller in _controllers)
            {
                if (controller.ManagedDevice != null && controller.ManagedDevice.LiveDevice == parent)
                {
                    controller.Children.Add(endpoint);
                    endpoint.Parent = controller;
                    return;
                }
            }
        }

        public void OnTreeSelectionChanged()
        {
            // Skipped while the manager's selection is being applied to the tree, which would
            // otherwise send the partial tree selection straight back.
            if (!_isTreeSelectionInProcess)
            {
                _isJustUpdatingSelection = true;
                var count = SelectedDevices.Count;
                // Builds the selection from the managed devices behind the selected nodes, in
                // SelectedDevices order; the unassigned node contributes its ManagedDevice value
                // as it is.
                IList<object> selection = new List<object>(count);
                for (var i = 0; i < count; ++i)
                {
                    selection.Add(SelectedDevices[i].ManagedDevice);
                }

                _selectionManager.UpdateSelectionThreadSafe(selection, true);

                _isJustUpdatingSelection = false;
            }
        }

        /// <summary>
        /// Adds a new device to the show as undoable commands; inProjectController may be an
        /// IManagedInterface, a NetworkDeviceViewModel or anything else, and in the last case no
        /// existing controller is used.
        /// </summary>
        public void AddDummyControllerToShow(ControllerTypeViewModel deviceToAdd, object inProjectController = null)
        {
            if (deviceToAdd == null)
                throw new ArgumentNullException("deviceToAdd");

            ISystemDevice conDevice = null;
            IBusInterfaceType conBusInterface = null;
            // The three fresh identifiers serve as device and bus IDs depending on the branch:
            // answerBusId is used as a device ID in the second and third branches, and
            // controllerBusId always names the bus the new device joins.
            var answerBusId = Guid.NewGuid();
            var controllerId = Guid.NewGuid();
            var controllerBusId = Guid.NewGuid();
            BusType answerBusType = null;

            // From an IManagedInterface, the bus interface used is the last entry of its device
            // type's BusInterfaces; from a NetworkDeviceViewModel it is the view model's own
            // BusInterfaceType.
            var managedController = inProjectController as IManagedInterface;
            if (managedController != null)
            {
                conDevice = managedController.SystemDevice;
                conBusInterface = managedController.DeviceType.BusInterfaces.ElementAt(managedController.DeviceType.BusInterfaces.Count() - 1).Type;
            }
            else
            {
                var networkDeviceVm = inProjectController as NetworkDeviceViewModel;
                if (networkDeviceVm != null)
                {
                    conDevice = networkDeviceVm.ManagedDevice.SystemDevice;
                    conBusInterface = networkDeviceVm.BusInterfaceType;
                }
            }

            // The bus type follows the device's controller flags; when none is set it stays null,
            // which later decides whether the third branch creates a bus at all.
            if (deviceToAdd.IsEbusController)
            {
                answerBusType= EBusBus.Type;
            }
            else if (deviceToAdd.IsSymplTraceController)
            {
                answerBusType = SymplTraceSensorBus.Type;
            }
            else if (deviceToAdd.IsSerialRs485Controller)
            {
                answerBusType = SerialRs485Bus.Type;
            }

            // First branch: an attached device joining an existing controller in the project,
            // which connects it to that controller's bus or creates one.
            if (deviceToAdd.IsAttachedDevice && conDevice != null)
            {
                try
                {
                    using (var transaction = UndoRedoManager.CreateTransaction("Add a " + deviceToAdd.DisplayName, "Adding a " + deviceToAdd.DisplayName + "..."))
                    {
                        // If the controller's sole interface of that type is already on a bus, the
                        // new device joins that bus and no bus is created.
                        var sourceBusInterface = conDevice.FindSoleInterface(conBusInterface);
                        if (sourceBusInterface != null && sourceBusInterface.BusConnection != null)
                        {
                            controllerBusId = sourceBusInterface.BusConnection.Bus.ID;
                            
                        }
                        else
                        {
                            // Otherwise a bus with the pre-made controllerBusId is created and the
                            // existing controller, identified by its own ID here, is connected to
                            // it through the parent descriptor's interface type.
                            answerBusId = conDevice.ID;
                            UndoRedoManager.RecordCommand(new CreateBusCommand(SystemModel, answerBusType, ApplicationConstants.FocusSetup, controllerBusId));
                            UndoRedoManager.RecordCommand(new ConnectBusInterfaceCommand(SystemModel, deviceToAdd.Parent.BusInterfaceDescriptor.Type, answerBusId, controllerBusId, ApplicationConstants.FocusSetup));

                            
                        }
                        // In both cases the new device is created with controllerId and connected
                        // to controllerBusId inside the same transaction.
                        UndoRedoManager.RecordCommand(new CreateDevicesCommand(SystemModel, deviceToAdd.DeviceType, new[] { controllerId }, null, ApplicationConstants.FocusSetup));
                        UndoRedoManager.RecordCommand(new ConnectBusInterfaceCommand(SystemModel, deviceToAdd.BusInterfaceDescriptor.Type, controllerId, controllerBusId, ApplicationConstants.FocusSetup));
                    }
                }
                catch (Exception ex)
                {
                    _logger.Error("Error while adding parent of endpoint to show.", ex);
                }                
            }
            else if (deviceToAdd.IsAttachedDevice && deviceToAdd.Parent != null)
            {
                try
                {
                    using (var transaction = UndoRedoManager.CreateTransaction("Add a " + deviceToAdd.DisplayName, "Adding a " + deviceToAdd.DisplayName + "..."))
                    {
                        UndoRedoManager.RecordCommand(new CreateDevicesCommand(SystemModel, deviceToAdd.Parent.DeviceType, new[] { answerBusId }, null, ApplicationConstants.FocusSetup));
                        UndoRedoManager.RecordCommand(new CreateDevicesCommand(SystemModel, deviceToAdd.DeviceType, new[] { controllerId }, null, ApplicationConstants.FocusSetup));
                        UndoRedoManager.RecordCommand(new CreateBusCommand(SystemModel, answerBusType, ApplicationConstants.FocusSetup, controllerBusId));
                        UndoRedoManager.RecordCommand(new ConnectBusInterfaceCommand(SystemModel, deviceToAdd.Parent.BusInterfaceDescriptor.Type, answerBusId, controllerBusId, ApplicationConstants.FocusSetup));
                        UndoRedoManager.RecordCommand(new ConnectBusInterfaceCommand(SystemModel, deviceToAdd.BusInterfaceDescriptor.Type, controllerId, controllerBusId, ApplicationConstants.FocusSetup));
                    }
                }
                catch (Exception ex)
                {
                    _logger.Error("Error while adding parent of endpoint to show.", ex);
                }                
            }
            else
            {
                try
                {
                    // Third branch, for a device that is not attached to a controller: with a
                    // known bus type the device is created together with its own bus and connected
                    // to it.
                    if (answerBusType != null)
                    {
                        using (var transaction = UndoRedoManager.CreateTransaction("Add a " + deviceToAdd.DisplayName, "Adding a " + deviceToAdd.DisplayName + "..."))
                        {
                            UndoRedoManager.RecordCommand(new CreateDevicesCommand(SystemModel, deviceToAdd.DeviceType, new[] { answerBusId }, null, ApplicationConstants.FocusSetup));
                            UndoRedoManager.RecordCommand(new CreateBusCommand(SystemModel, answerBusType, ApplicationConstants.FocusSetup, controllerBusId));
                            UndoRedoManager.RecordCommand(new ConnectBusInterfaceCommand(SystemModel, deviceToAdd.BusInterfaceDescriptor.Type, answerBusId, controllerBusId, ApplicationConstants.FocusSetup));
                        }
                    }
                    else
                        UndoRedoManager.RecordCommand(new CreateDevicesCommand(SystemModel, deviceToAdd.DeviceType, new[] { answerBusId }, null, ApplicationConstants.FocusSetup));                    
                }
                catch (Exception ex)
                {
                    _logger.Error("Error while adding parent of endpoint to show.", ex);
                }                
            }
        }

        /// <summary>
        /// Takes over a project (dummy) device with a live one of the same type by recording a
        /// change that writes the live device's identifier into the matching attribute of the
        /// dummy's bus interface.
        /// </summary>
        public void ReplaceDevice(NetworkDeviceViewModel liveController, NetworkDeviceViewModel dummyController)
        {
            var newLiveDevice = liveController?.ManagedDevice?.LiveDevice;
            var replacementDevice = dummyController?.ManagedDevice?.SystemDevice;

            // Nothing happens unless both devices are resolved and their DeviceType values match.
            if (newLiveDevice == null || replacementDevice == null || liveController.DeviceType != dummyController.DeviceType)
                return;

            // A live controller that is not yet in the project must not share an IP with a listed
            // controller; if CheckUniqueControllerIPs reports a clash the replacement stops here.
            if (liveController.ManagedDevice.SystemDevice == null)
            {
                List<Tuple<IManagedDevice, IBusInterfaceType>> replacementAddress = new List<Tuple<IManagedDevice, IBusInterfaceType>>
                {
                    new Tuple<IManagedDevice, IBusInterfaceType>(liveController.ManagedDevice, null)
                };
                if (!CheckUniqueControllerIPs(replacementAddress))
                    return;
            }

            // Network controllers: the first matching live interface kind picks the attribute
            // written (MAC, unique ID, serial number or mDNS identifier), a single command is
            // recorded without a transaction, and the method returns even if the dummy lacks that
            // interface.
            try
            {
                if (newLiveDevice is ILiveENetInterface<PhysicalAddress> ethernetController)
                {
                    var targetBusInterface = replacementDevice.FindSoleInterface(EthernetBusInterface.Type);
                    if (targetBusInterface != null)
                    {
                        UndoRedoManager.RecordCommand(new ChangeAttributeCommand(ethernetController.Identifier,
                            targetBusInterface.FindAttribute(
                                EthernetBusInterface.AttributeMac.Identifier), ApplicationConstants.FocusSetup));
                    }
                    return;
                }
                else if (newLiveDevice is ILiveENetInterface<Guid> symplController)
                {
                    var targetBusInterface = replacementDevice.FindSoleInterface(SymplBusInterface.Type);
                    if (targetBusInterface != null)
                    {
                        UndoRedoManager.RecordCommand(new ChangeAttributeCommand(symplController.Identifier,
                            targetBusInterface.FindAttribute(
                                SymplBusInterface.AttributeUniqueId.Identifier), ApplicationConstants.FocusSetup));
                    }
                    return;
                }
                else if (newLiveDevice is ILiveLceInterface<string> luciedController)
                {
                    var targetBusInterface = replacementDevice.FindSoleInterface(TiUsbBusInterface.Type);
                    if (targetBusInterface != null)
                    {
                        UndoRedoManager.RecordCommand(new ChangeAttributeCommand(luciedController.Identifier,
                            targetBusInterface.FindAttribute(
                                TiUsbBusInterface.AttributeSerialNo.Identifier), ApplicationConstants.FocusSetup));
                    }
                    return;
                }
                else if (newLiveDevice is ILiveSymplTraceController<string> traceController)
                {
                    var targetBusInterface = replacementDevice.FindSoleInterface(MDnsDiscoverableBusInterface.Type);
                    if (targetBusInterface != null)
                    {
                        UndoRedoManager.RecordCommand(new ChangeAttributeCommand(traceController.Identifier,
                            targetBusInterface.FindAttribute(
                                MDnsDiscoverableBusInterface.AttributeIdentifier.Identifier), ApplicationConstants.FocusSetup));
                    }
                    return;
                }
            }
            catch (Exception ex) { _logger.Error("Error while replacing device.", ex); }

            // Endpoints are written inside a transaction that first removes the live managed
            // device from the show when it is a show element, then copies its identifier onto the
            // dummy's interface attribute.
            if (newLiveDevice is ILiveEBusEndpoint eBus)
            {
                var targetBusInterface = replacementDevice.FindSoleInterface(EBusEndpointBusInterface.Type);
                if (targetBusInterface != null)
                {
                    try
                    {
                        using (UndoRedoManager.CreateTransaction("Replace device to show", "Replacing device to show..."))
                        {
                            if (liveController.ManagedDevice.IsShowElement)
                                UndoRedoManager.RecordCommand(new RemoveDeviceCommand(new List<IManagedDevice>() { liveController.ManagedDevice }, _systemModel));

                            UndoRedoManager.RecordCommand(new ChangeAttributeCommand(eBus.Identifier,
                                targetBusInterface.FindAttribute(
                                    EBusEndpointBusInterface.AttributeUid.Identifier), ApplicationConstants.FocusSetup));
                        }
                    }
                    catch (Exception ex)
                    {
                        _logger.Error("Error while replacing device.", ex);
                    }
                }
                // An eBus endpoint returns here, whether or not the dummy had the matching
                // interface.
                return;
            }
            else if (newLiveDevice is ISymplTraceSensorBox)
            {
                var targetBusInterface = replacementDevice.FindSoleInterface(SymplTraceSensorBus.SlaveBusInterfaceType);
                if (targetBusInterface != null)
                {
                    try
                    {
                        using (UndoRedoManager.CreateTransaction("Replace device to show", "Replacing device to show..."))
                        {
                            if (liveController.ManagedDevice.IsShowElement)
                                UndoRedoManager.RecordCommand(new RemoveDeviceCommand(new List<IManagedDevice>() { liveController.ManagedDevice }, _systemModel));

                            UndoRedoManager.RecordCommand(new ChangeAttributeCommand(newLiveDevice.GetIdentifierString(),
                                targetBusInterface.FindAttribute(
                                    SymplTraceSensorBus.AttributeIdentifier.Identifier), ApplicationConstants.FocusSetup));
                        }
                    }
                    catch (Exception ex)
                    {
                        _logger.Error("Error while replacing device.", ex);
                    }                    
                }
            }

            // Video capture devices follow the same remove-then-write pattern, using the interface
            // type and attribute held by VideoSourceCaptureDeviceBusInterface.
            if (newLiveDevice is ILiveVideoSourceCaptureDeviceInterface videoCaptureDevice)
            {
                var targetBusInterface = replacementDevice.FindSoleInterface(_videoSourceCaptureDeviceBusInterface.Type);
                if (targetBusInterface != null)
                {
                    try
                    {
                        using (UndoRedoManager.CreateTransaction("Replace device to show", "Replacing device to show..."))
                        {
                            if (liveController.ManagedDevice.IsShowElement)
                                UndoRedoManager.RecordCommand(new RemoveDeviceCommand(new List<IManagedDevice>() { liveController.ManagedDevice }, _systemModel));

                            UndoRedoManager.RecordCommand(new ChangeAttributeCommand(videoCaptureDevice.Identifier,
                                targetBusInterface.FindAttribute(
                                        _videoSourceCaptureDeviceBusInterface.AttributeIdentifier.Identifier), ApplicationConstants.FocusSetup));
                        }
                    }
                    catch (Exception ex)
                    {
                        _logger.Error("Error while replacing device.", ex);
                    }
                }
            }
        }

        /// <summary>
        /// Reconnects a dragged attached device to the bus of the controller it was dropped on,
        /// creating and connecting a bus for that controller when it has none, all in one
        /// transaction.
        /// </summary>
        public void MoveAttachedDevice(AttachedDeviceViewModel attachedDeviceViewModel, NetworkDeviceViewModel networkDeviceVm)
        {
            var deviceToConnectTo = networkDeviceVm.ManagedDevice.SystemDevice;
            var targetBusInterface = networkDeviceVm.BusInterfaceType;
            var sourceBusInterface = attachedDeviceViewModel.BusInterfaceType;
            BusType connectionBusType;
            var answerBusId = Guid.NewGuid();
            // The bus type comes from the dragged device's flags; a drag of any device without one
            // of these flags is ignored.
            if (attachedDeviceViewModel.IsEbusController)
            {
                connectionBusType = EBusBus.Type;
            }
            else if (attachedDeviceViewModel.IsSymplTraceController)
            {
                connectionBusType = SymplTraceSensorBus.Type;
            }
            else if (attachedDeviceViewModel.IsSerialRs485Controller)
            {
                connectionBusType = SerialRs485Bus.Type;
            }
            else
            {
                //Some other device was dragged. Ignore it.
                return;
            }
            try
            {
                using (UndoRedoManager.CreateTransaction("Move attached device", "Moving attached device..."))
                {
                    // The target controller's sole interface of its bus interface type decides the
                    // bus: if it is already connected its bus ID is reused, otherwise the fresh
                    // answerBusId names a new bus.
                    var sourceBis = deviceToConnectTo.FindSoleInterface(targetBusInterface);
                    if (sourceBis != null && sourceBis.BusConnection != null)
                    {
                        answerBusId = sourceBis.BusConnection.Bus.ID;
                        
                    }
                    else
                    {
                        var controllerId = deviceToConnectTo.ID;
                        UndoRedoManager.RecordCommand(new CreateBusCommand(SystemModel, connectionBusType, ApplicationConstants.FocusSetup, answerBusId));
                        UndoRedoManager.RecordCommand(new ConnectBusInterfaceCommand(SystemModel, targetBusInterface, controllerId, answerBusId, ApplicationConstants.FocusSetup));
                        
                    }
                    // The connection to Guid.Empty is recorded before the connection to the chosen
                    // bus, both for the dragged device's own bus interface.
                    UndoRedoManager.RecordCommand(new ConnectBusInterfaceCommand(SystemModel, sourceBusInterface, attachedDeviceViewModel.ManagedDevice.SystemDeviceID, Guid.Empty, ApplicationConstants.FocusSetup));
                    UndoRedoManager.RecordCommand(new ConnectBusInterfaceCommand(SystemModel, sourceBusInterface, attachedDeviceViewModel.ManagedDevice.SystemDeviceID, answerBusId, ApplicationConstants.FocusSetup));
                }
            }
            catch (Exception ex)
            {
                _logger.Error("Error while moving attached device.", ex);
            }            
        }

        /// <summary>
        /// Returns false as soon as any given controller has an IP equal to one held by a listed
        /// controller; IPAddress compares by value, so two separate objects with the same address
        /// count as equal.
        /// </summary>
        public bool CheckUniqueControllerIPs(IList<Tuple<IManagedDevice, IBusInterfaceType>> selectedControllers)
        {
            var controllers = ControllerCollection;
            HashSet<IPAddress> ipList = new HashSet<IPAddress>();
            // Collects IPs from every listed node whose live device has a configuration; only the
            // three ENet device types contribute, each through its own configuration property.
            foreach (var controller in controllers)
            {
                var targetDevice = controller.ManagedDevice?.LiveDevice;
                if (targetDevice?.DeviceConfiguration != null)
                {
                    switch (targetDevice.DeviceType)
                    {
                        case LiveDeviceType.ENet1:
                            ipList.Add(targetDevice.DeviceConfiguration.GetPropertyValue(ENet1DeviceConfiguration.IpAddressProperty));
                            break;
                        case LiveDeviceType.ENet2Legacy:
                            ipList.Add(targetDevice.DeviceConfiguration.GetPropertyValue(ENet2DeviceConfigurationLegacy.IpAddressProperty));
                            break;
                        case LiveDeviceType.ENet2Sympl:
                            ipList.Add(targetDevice.DeviceConfiguration.GetPropertyValue(ENet2DeviceConfigurationSympl.IpAddressProperty));
                            break;
                    }
                }
            }
            // Only the managed device of each tuple is read; controllers without a live device,
            // without a configuration or of another type are skipped and cannot cause a false
            // result.
            foreach (var selectedController in selectedControllers)
            {
                var targetDevice = selectedController.Item1.LiveDevice;
                if (targetDevice?.DeviceConfiguration != null)
                {
                    IPAddress ipToCheck = null;
                    switch (targetDevice.DeviceType)
                    {
                        case LiveDeviceType.ENet1:
                            ipToCheck = targetDevice.DeviceConfiguration.GetPropertyValue(ENet1DeviceConfiguration.IpAddressProperty);
                            break;
                        case LiveDeviceType.ENet2Legacy:
                            ipToCheck = targetDevice.DeviceConfiguration.GetPropertyValue(ENet2DeviceConfigurationLegacy.IpAddressProperty);
                            break;
                        case LiveDeviceType.ENet2Sympl:
                            ipToCheck = targetDevice.DeviceConfiguration.GetPropertyValue(ENet2DeviceConfigurationSympl.IpAddressProperty);
                            break;
                    }

                    if (ipToCheck!= null && ipList.Contains(ipToCheck))
                    {
                        _logger.WarnFormat(Strings.AddController_InvalidIpErrorMsg, ipToCheck);
                        return false;
                    }
                }

            }

            return true;
        }

        /// <summary>
        /// Switches identify notifications off for the selected devices, removes every subscription
        /// Activate added and deactivates all top-level nodes; SelectionManager must still be
        /// assigned when this runs.
        /// </summary>
        internal void Deactivate()
        {
            if (IsActive)
            {
                OnIdentifyModeChanged(false);
                _devicesManager.InterfacesChanged -= OnInterfacesChanged;
                _devicesManager.EndpointDevicesChanged -= OnEndpointDevicesChanged;
                _devicesManager.IsMutedChanged -= OnDevicesManagerChanged;
                _systemModel.UpdateEnded -= OnSystemModelOnLoaded;
                _systemModel.Cleared -= OnSystemModelCleared;
                _systemModel.DeviceConnected -= OnConnectionChanged;
                foreach (var controller in _controllers)
                {
                    controller.Deactivate();
                }
                SelectionManager.ControllerTreeSelection.CollectionChanged -= OnControllerControlSelectionCollectionChanged;
                _isActive = false;
            }
        }

        #region Private Event Handler

        private void OnDevicesManagerChanged(object sender, bool e)
        {
            OnPropertyChanged("IsMuted");
        }

        private void ControllersOnCollectionChanged(object sender, NotifyCollectionChangedEventArgs notifyCollectionChangedEventArgs)
        {
            OnPropertyChanged("CounterText");
        }

        /// <summary>
        /// Only the automatic-replacement setting is acted on: it is copied into the tree's
        /// property and the whole configuration is saved through the path helper.
        /// </summary>
        private void OnSympholightConfigurationOnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName.Equals("IsAutomaticNodeReplacementEnabled"))
            {
                // The setter writes this value back to the configuration, but the value is equal
                // by then, so the write does not repeat the change.
                IsAutoReplaceModeEnabled = _sympholightConfiguration.IsAutomaticNodeReplacementEnabled;
                _sympholightConfiguration.SaveToFile(_pathHelper);
            }
        }

        private void OnConnectionChanged(object sender, BusRoleEventArgs e)
        {
            // Re-parenting runs later on the dispatcher, so it sees the bus connections as they
            // stand once the change is complete.
            DispatcherWrapper.InvokeAsync(new Action(FillViewFromSortedDevices));
        }

        /// <summary>
        /// Re-parents every tracked endpoint from scratch: it is detached, then attached to the
        /// controller the devices manager reports as connected, or to the unassigned node when that
        /// controller has no node in the tree.
        /// </summary>
        private void FillViewFromSortedDevices()
        {
            foreach (var deviceVm in _attachedDevices)
            {
                deviceVm.Value.Parent.Children.Remove(deviceVm.Value);
                var controllerVm = FindParentController(deviceVm.Key);
                if (controllerVm == null)
                {
                    _unassignedEndpoints.Children.Add(deviceVm.Value);
                    deviceVm.Value.Parent = _unassignedEndpoints;
                }
                else
                {
                    controllerVm.Children.Add(deviceVm.Value);
                    deviceVm.Value.Parent = controllerVm;
                }
            }
        }

        /// <summary>
        /// Reactivates only if the tree was active when the load began.
        /// </summary>
        private void OnShowFileManagerFinishLoad(object sender, EventArgs e)
        {
            if (_wasActive)
                Activate();
        }

        private void OnPrepareLoad(object sender, EventArgs e)
        {
            // The active state is captured before Deactivate clears it, so the finish-load handler
            // can restore it.
            _wasActive = IsActive;
            Deactivate();
        }

        private void OnControllerControlSelectionCollectionChanged(object sender, NotifyCollectionChangedEventArgs notifyCollectionChangedEventArgs)
        {
            // Ignores the change this view model itself caused through OnTreeSelectionChanged.
            if (_isJustUpdatingSelection) return;

            _isTreeSelectionInProcess = true;

            var selectedItems = _selectionManager.ControllerTreeSelection;
            // Nodes whose managed device is no longer in the manager's selection have IsSelected
            // cleared.
            for (var i = 0; i < SelectedDevices.Count; ++i)
            {
                var selectedVm = SelectedDevices[i];
                if (!selectedItems.Contains(selectedVm.ManagedDevice))
                {
                    selectedVm.IsSelected = false;
                }
            }
            // Only ISystemDevice entries that map to a controller node are selected, and a node is
            // added to SelectedDevices only if it was not already selected, which prevents
            // duplicates.
            for (var i = 0; i < selectedItems.Count; ++i)
            {
                var selectedSystemObject = selectedItems[i] as ISystemDevice;
                if (selectedSystemObject != null)
                {
                    var selectedManagedDevice = DevicesManager.GetManagedDevice(selectedSystemObject);
                    if (selectedManagedDevice != null)
                    {
                        ControllerViewModel controllerVm;
                        if (_attachedControllers.TryGetValue(selectedManagedDevice, out controllerVm) && !controllerVm.IsSelected)
                        {
                            controllerVm.IsSelected = true;
                            SelectedDevices.Add(controllerVm);
                        }
                    }
                }
            }
            _isTreeSelectionInProcess = false;
        }

        /// <summary>
        /// Endpoint changes are marshalled through the application dispatcher; when there is no
        /// current application or dispatcher the change is dropped, and the event arguments are
        /// read only when the queued action runs.
        /// </summary>
        private void OnEndpointDevicesChanged(object sender, ListChangedEventArgs<IManagedDevice> e)
        {
            switch (e.Action)
            {
                case Torverex.Contracts.Internal.EventArgs.ListAction.Add:
                    // Added and updated items are narrowed to sensor types with a layout
                    // descriptor; removals pass all old items, which is harmless because removal
                    // acts only on devices already tracked.
                    Application.Current?.Dispatcher?.BeginInvoke(new Action(() => OnAttachedDeviceAdded(GetSensorDevices(e.NewItems))));
                    break;
                case Torverex.Contracts.Internal.EventArgs.ListAction.Remove:
                    Application.Current?.Dispatcher?.BeginInvoke(new Action(() => OnAttachedDeviceRemoved(e.OldItems)));
                    break;
                case Torverex.Contracts.Internal.EventArgs.ListAction.Update:
                    Application.Current?.Dispatcher?.BeginInvoke(new Action(() => OnAttachedDeviceRelocated(GetSensorDevices(e.NewItems))));
                    break;
                case Torverex.Contracts.Internal.EventArgs.ListAction.Clear:
                    Application.Current?.Dispatcher?.BeginInvoke(new Action(OnAttachedDeviceCleared));
                    break;
            }
        }

        /// <summary>
        /// Keeps show elements of the sensor type that have a layout descriptor; used when
        /// reconciling the tree against the full endpoint list.
        /// </summary>
        private static IManagedDevice[] GetAttachedDevices(IList<IManagedDevice> devices)
        {
            return devices.Where(deviceVm => deviceVm.IsShowElement && ((deviceVm.DeviceType.LayoutDescriptor != null) && (deviceVm.DeviceType == SymplTraceDeviceTypes.SymplTraceSensor))).ToArray();
        }
        /// <summary>
        /// Same type test as GetAttachedDevices but without the IsShowElement condition, so
        /// relocation can still see devices that left the show.
        /// </summary>
        private static IManagedDevice[] GetSensorDevices(IList<IManagedDevice> devices)
        {
            return devices.Where(controller => (controller.DeviceType.LayoutDescriptor != null) && (controller.DeviceType == SymplTraceDeviceTypes.SymplTraceSensor)).ToArray();
        }
        /// <summary>
        /// Controller changes are queued on the dispatcher wrapper, one handler per list action;
        /// any other action is ignored.
        /// </summary>
        private void OnInterfacesChanged(object sender, Torverex.Contracts.Internal.EventArgs.ListChangedEventArgs<IManagedDevice> e)
        {
            switch (e.Action)
            {
                case Torverex.Contracts.Internal.EventArgs.ListAction.Add:
                    DispatcherWrapper.InvokeAsync(() => OnControllersAdded(e.NewItems));
                    break;
                case Torverex.Contracts.Internal.EventArgs.ListAction.Remove:
                    DispatcherWrapper.InvokeAsync(() => OnControllersRemoved(e.OldItems));
                    break;
                case Torverex.Contracts.Internal.EventArgs.ListAction.Update:
                    DispatcherWrapper.InvokeAsync(() => OnControllersChanged(e.NewItems));
                    break;
                case Torverex.Contracts.Internal.EventArgs.ListAction.Clear:
                    DispatcherWrapper.InvokeAsync(new Action(OnControllersCleared));
                    break;
            }
        }

        #endregion  

        #region Private Actions

        private bool CanRename(object arg)
        {
            // The unassigned node is a fixed grouping node and cannot be renamed.
            return SelectedDevices.Count == 1 && !(SelectedDevices[0] is UnassignedEndpointsVm);
        }

        /// <summary>
        /// Endpoints whose controller has a node go under it, all others under the unassigned node;
        /// an endpoint already in the map is not added twice.
        /// </summary>
        private void OnAttachedDeviceAdded(IList<IManagedDevice> children)
        {
            foreach (var attachedDevice in children)
            {
                var controllerVm = FindParentController(attachedDevice);
                if (controllerVm == null)
                {
                    AddAttachedDeviceToUnassigned(attachedDevice);
                }
                else if (!_attachedDevices.ContainsKey(attachedDevice))
                {
                    var deviceVm = new AttachedDeviceViewModel(attachedDevice, controllerVm, this);
                    controllerVm.Children.Add(deviceVm);
                    deviceVm.Parent = controllerVm;
                    _attachedDevices.Add(attachedDevice, deviceVm);
                }
            }
        }

        private void AddAttachedDeviceToUnassigned(IManagedDevice attachedDevice)
        {
            if (!_attachedDevices.ContainsKey(attachedDevice))
            {
                // The view model is created with the unassigned node as its parent and also has
                // Parent set explicitly, matching the controller path.
                var deviceVm = new AttachedDeviceViewModel(attachedDevice, _unassignedEndpoints, this);
                _unassignedEndpoints.Children.Add(deviceVm);
                deviceVm.Parent = _unassignedEndpoints;
                _attachedDevices.Add(attachedDevice, deviceVm);
            }
        }

        /// <summary>
        /// Each tracked endpoint is deactivated before being detached and dropped from the map;
        /// untracked items are skipped.
        /// </summary>
        private void OnAttachedDeviceRemoved(IList<IManagedDevice> children)
        {
            foreach (var attachedDevice in children)
            {
                AttachedDeviceViewModel deviceVm;
                if (_attachedDevices.TryGetValue(attachedDevice, out deviceVm))
                {
                    deviceVm.Deactivate();
                    deviceVm.Parent?.Children.Remove(deviceVm);
                    _attachedDevices.Remove(attachedDevice);
                }
            }
        }

        /// <summary>
        /// Handles endpoints whose show membership changed: a tracked endpoint that left the show
        /// is removed, and an untracked show element is added when its controller has a node.
        /// </summary>
        private void OnAttachedDeviceRelocated(IList<IManagedDevice> children)
        {
            foreach (var attachedDevice in children)
            {
                AttachedDeviceViewModel deviceVm;
                if (_attachedDevices.TryGetValue(attachedDevice, out deviceVm))
                {
                    // A tracked endpoint that is still a show element is left where it is; moves
                    // between controllers are applied by FillViewFromSortedDevices.
                    if (!attachedDevice.IsShowElement)
                    {
                        deviceVm.Deactivate();
                        deviceVm.Parent?.Children.Remove(deviceVm);
                        _attachedDevices.Remove(attachedDevice);
                    }
                }
                else if (attachedDevice.IsShowElement)
                {
                    var controllerVm = FindParentController(attachedDevice);
                    if (controllerVm != null)
                    {
                        deviceVm = new AttachedDeviceViewModel(attachedDevice, controllerVm, this);
                        controllerVm.Children.Add(deviceVm);
                        deviceVm.Parent = controllerVm;
                        _attachedDevices.Add(attachedDevice, deviceVm);
                    }
                }
            }
        }

        /// <summary>
        /// Mirrors relocation for controllers: nodes whose device left the show are removed, and
        /// new show elements get a node; the endpoints are then re-parented and reconciled.
        /// </summary>
        private void OnControllersChanged(IList<IManagedDevice> controllers)
        {
            foreach (var controller in controllers)
            {
                ControllerViewModel controllerVm;
                if (_attachedControllers.TryGetValue(controller, out controllerVm))
                {
                    if (!controller.IsShowElement)
                    {
                        controllerVm.Deactivate();
                        _controllers.Remove(controllerVm);
                        _attachedControllers.Remove(controller);
                    }
                }
                else if (controller.IsShowElement && !_attachedControllers.TryGetValue(controller, out controllerVm))
                {
                    controllerVm = new ControllerViewModel(controller, this) { ParentViewModel = this };
                    _controllers.Add(controllerVm);

                    _attachedControllers.Add(controller, controllerVm);
                }
            }

            // Re-parenting first moves endpoints of removed controllers to the unassigned node,
            // then the reconcile adds or removes endpoints to match the devices manager.
            FillViewFromSortedDevices();
            UpdateEndpoints();
        }

        private void OnControllersAdded(IList<IManagedDevice> controllers)
        {
            foreach (var controller in controllers)
            {
                ControllerViewModel controllerVm;
                // Duplicates and devices that are not show elements are skipped, so each show
                // controller has exactly one node.
                if (!_attachedControllers.TryGetValue(controller, out controllerVm))
                {
                    if (controller.IsShowElement)
                    {
                        controllerVm = new ControllerViewModel(controller, this);
                        _controllers.Add(controllerVm);

                        _attachedControllers.Add(controller, controllerVm);
                    }
                }
                
            }
        }

        /// <summary>
        /// Removal deactivates each node before dropping it from both the list and the map.
        /// </summary>
        private void OnControllersRemoved(IList<IManagedDevice> children)
        {
            foreach (var controller in children)
            {
                ControllerViewModel controllerVm;
                if (_attachedControllers.TryGetValue(controller, out controllerVm))
                {
                    controllerVm.Deactivate();
                    _controllers.Remove(controllerVm);
                    _attachedControllers.Remove(controller);
                }
            }
            // Endpoints of a removed controller are moved here: FindParentController no longer
            // finds that controller in the map, so they land under the unassigned node.
            FillViewFromSortedDevices();
            UpdateEndpoints();
        }

        /// <summary>
        /// Paired with the three unsubscriptions in Deactivate; adding an event here means removing
        /// it there too.
        /// </summary>
        private void SubscribeDevicesManagerEvents()
        {
            _devicesManager.InterfacesChanged += OnInterfacesChanged;
            _devicesManager.EndpointDevicesChanged += OnEndpointDevicesChanged;
            _devicesManager.IsMutedChanged += OnDevicesManagerChanged;
        }

        /// <summary>
        /// Every endpoint is deactivated and detached from its parent before the map is cleared, so
        /// none keeps its place in the tree.
        /// </summary>
        private void OnAttachedDeviceCleared()
        {
            foreach (var attachedDevice in _attachedDevices)
            {
                attachedDevice.Value.Deactivate();
                attachedDevice.Value.Parent?.Children.Remove(attachedDevice.Value);
            }
            _attachedDevices.Clear();
        }

        private void OnControllersCleared()
        {
            // The unassigned node is also in _controllers, so it is deactivated along with the
            // controllers.
            foreach (var controller in _controllers)
            {
                controller.Deactivate();
            }
            OnAttachedDeviceCleared();
            OnControllerDevicesCleared();
            // The list is emptied and the unassigned node re-added with no children, restoring the
            // state the constructor sets up.
            _controllers.Clear();

            _unassignedEndpoints.Children.Clear();
            _controllers.Add(_unassignedEndpoints);
        }

        /// <summary>
        /// Same reset as OnControllersCleared in a different order; the endpoints' removal from the
        /// already-emptied unassigned node simply finds nothing to remove.
        /// </summary>
        private void OnSystemModelCleared(object sender, EventArgs e)
        {
            foreach (var controller in _controllers)
            {
                controller.Deactivate();
            }
            _controllers.Clear();

            _unassignedEndpoints.Children.Clear();
            _controllers.Add(_unassignedEndpoints);
            OnControllerDevicesCleared();
            OnAttachedDeviceCleared();
        }

        /// <summary>
        /// After a system model update the tree is reconciled with the devices manager, controllers
        /// first so endpoints can find their parents.
        /// </summary>
        private void OnSystemModelOnLoaded(object sender, EventArgs e)
        {
            UpdateControllers();
            UpdateEndpoints();
        }

        private void OnControllerDevicesCleared()
        {
            foreach (var controller in _attachedControllers)
            {
                controller.Value.Deactivate();
            }
            _attachedControllers.Clear();
        }

        private void OnIdentifyModeChanged(bool newValue)
        {
            // Only devices whose flag differs are written, so an unchanged device is not touched.
            for (var i = 0; i < SelectedDevices.Count; ++i)
            {
                IManagedDevice device = SelectedDevices[i].ManagedDevice;
                if (device != null && device.IsDeviceNotificationEnabled != newValue)
                    device.IsDeviceNotificationEnabled = newValue;
            }
        }

        /// <summary>
        /// Brings the tree up to date with the devices the devices manager knows now (its
        /// controllers and their endpoints), as before the device manager dialog opens.
        /// </summary>
        public void RefreshAvailableEenDevices()
        {
            UpdateControllers();
            UpdateEndpoints();
        }

        /// <summary>
        /// Reconciles endpoints by set difference. Example: tracked {A, B}, manager reports {B, C};
        /// A is removed, B stays and is activated, then C is added.
        /// </summary>
        private void UpdateEndpoints()
        {
            IManagedDevice[] endpoints = GetAttachedDevices(_devicesManager.GetEndpointDevices());

            var oldEndpoints = new HashSet<IManagedDevice>(_attachedDevices.Keys);
            var newEndpoints = new HashSet<IManagedDevice>(endpoints);
            // Devices reported now but not yet tracked.
            newEndpoints.ExceptWith(oldEndpoints);

            // Devices tracked but no longer reported.
            oldEndpoints.ExceptWith(endpoints);

            var endpointsToRemove = oldEndpoints.ToArray();
            var endpointsToAdd = newEndpoints.ToArray();

            // Removal runs first so only the endpoints that remain are activated before the new
            // ones are added.
            OnAttachedDeviceRemoved(endpointsToRemove);

            foreach (var endpoint in _attachedDevices.Values)
            {
                endpoint.Activate();
            }
            OnAttachedDeviceAdded(endpointsToAdd);
        }

        /// <summary>
        /// Same set-difference reconcile as UpdateEndpoints for show-element controllers; the
        /// activation loop also reaches the unassigned node, which is part of _controllers.
        /// </summary>
        private void UpdateControllers()
        {
            IManagedInterface[] controllers = _devicesManager.GetInterfaces().Where(controller => controller.IsShowElement).ToArray();

            var oldControllers = new HashSet<IManagedDevice>(_attachedControllers.Keys);
            var newControllers = new HashSet<IManagedDevice>(controllers);
            newControllers.ExceptWith(oldControllers);

            oldControllers.ExceptWith(controllers);

            var controllersToRemove = oldControllers.ToArray();
            var controllersToAdd = newControllers.ToArray();

            OnControllersRemoved(controllersToRemove);
            foreach (var controller in _controllers)
            {
                controller.Activate();
            }
            OnControllersAdded(controllersToAdd);
            // The mute state is raised here because Activate's reconcile is the first time the
            // view reads it from this devices manager.
            OnPropertyChanged("IsMuted");
        }

        /// <summary>
        /// Controller nodes match when the filter text occurs, ignoring case, in the type name,
        /// display name or IP; missing display names or IPs just do not match. Example: filter
        /// "192" keeps a controller with IP 192.168.0.10.
        /// </summary>
        private bool FilterControllers(object obj)
        {
            var controllerVm = obj as ControllerViewModel;
            if (controllerVm != null)
            {
                if (controllerVm.ControllerTypeName.IndexOf(_filter, StringComparison.OrdinalIgnoreCase) >= 0
                    || controllerVm.DisplayName?.IndexOf(_filter, StringComparison.OrdinalIgnoreCase) >= 0
                    || controllerVm.Ip?.IndexOf(_filter, StringComparison.OrdinalIgnoreCase) >= 0)
                    return true;
                return false;
            }
            // Nodes that are not controllers, such as the unassigned node, are visible only when
            // the filter is the empty string.
            return _filter == string.Empty;
        }
        #endregion

        private void CancelFilterExecuted(object obj)
        {
            // Goes through the Filter setter so the view refilters and the counter updates.
            Filter = string.Empty;
        }

        private void RenameExecuted(object obj)
        {
            //SelectedDevices.Count = 1 is when you use the CanRename trigger which only allows rename on a single item
            if (SelectedDevices.Count == 1)
                SelectedDevices[0].IsEditing = true;
        }

        /// <summary>
        /// Returns the node of the controller the devices manager reports as connected to this
        /// device, or null when there is none or it has no node, for example because it is not a
        /// show element.
        /// </summary>
        private ControllerViewModel FindParentController(IManagedDevice attachedDevice)
        {
             ControllerViewModel result = null;

            var parent = _devicesManager.GetConnectedController(attachedDevice);
            if (parent != null)
            {
                _attachedControllers.TryGetValue(parent, out result);
            }

            return result;
        }
    }
}
