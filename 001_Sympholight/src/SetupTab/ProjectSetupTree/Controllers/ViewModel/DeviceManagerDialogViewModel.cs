namespace Sympholight.SetupTab.ProjectSetupTree.Controllers.ViewModel
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Collections.Specialized;
    using System.ComponentModel;
    using System.Linq;
    using System.Windows.Data;
    using System.Windows.Input;

    using Torverex.Base.Utils;
    using Torverex.Contracts.Internal;
    using Torverex.Contracts.Internal.EventArgs;
    using Torverex.Devices.Contracts.Internal.Configuration.Types;
    using Torverex.Devices.Contracts.Internal.DeviceManagement;
    using Torverex.Devices.Interfaces.Protocols.ENet.Topology;
    using Torverex.Devices.Interfaces.SymplTrace.Topology;

    using log4net;

    using Sympholight.Common;
    using Sympholight.Common.Commands;
    using Sympholight.Commands;
    using ICommand = System.Windows.Input.ICommand;

    /// <summary>
    /// Provides a viewmodel for the device manager dialog.
    /// </summary>
    public class DeviceManagerDialogViewModel : NotifyChangeBase
    {
        /// <summary>
        /// Collection to store all discovered available devices.
        /// </summary>
        private readonly ObservableCollection<ControllerViewModel> availableControllers = new ObservableCollection<ControllerViewModel>();

        /// <summary>
        /// Dictionary to store the discovered available devices that are on paused.
        /// </summary>
        private readonly Dictionary<IManagedDevice, ControllerViewModel> pausedAvailableControllers = new Dictionary<IManagedDevice, ControllerViewModel>();

        /// <summary>
        /// Logger for the current class.
        /// </summary>
        private readonly ILog logger = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Container for devices manager, which is refreshed when this dialog is opened or closed.
        /// </summary>
        private IDevicesManager devicesManager;

        /// <summary>
        /// Container for sympholight configuration, which has the setting if devices get identify (flashed) when they are selected.
        /// </summary>
        private readonly ISympholightConfigurationInternal sympholightConfiguration;

        /// <summary>
        /// Container for the available controller viewmodel.
        /// </summary>
        private readonly ControllersInProjectTreeVm ctrlVm;

        /// <summary>
        /// Container for the flag whether the replace command is available.
        /// </summary>
        private bool isUnoModeActive;

        /// <summary>
        /// Container for the identification of the available controller, deselect flag.
        /// </summary>
        private bool isIdentifyAvailableControllersEnabled;

        /// <summary>
        /// Container for the filter string.
        /// </summary>
        private string filter;

        /// <summary>
        /// Container for the outstanding undo count.
        /// </summary>
        private int outstandingUndoCount;

        /// <summary>
        /// Helper for delayed actions.
        /// </summary>
        private readonly DelayedActionCall devicesChangedAction = new DelayedActionCall();

        /// <summary>
        /// The add online devices to show notifier collection command.
        /// </summary>
        private readonly ICommand addOnlineDeviceToShowCommand;

        /// <summary>
        /// The replace command.
        /// </summary>
        private readonly ICommand replaceCommand;

        /// <summary>
        /// Container for the command which resets the filter.
        /// </summary>
        private readonly ICommand cancelFilterCommand;

        #region Observables
        /// <summary>
        /// Container for a collection of availableControllers which is used by the available controllers tree.
        /// </summary>
        private readonly ICollectionView availableControllersView;

        /// <summary>
        /// Container for the project tree viewmodel stub.
        /// </summary>
        private readonly ControllersInProjectTreeVm currentControllerInProjectVm;

        /// <summary>
        /// Container for the project viewmodel stub.
        /// </summary>
        private readonly ControllerLibraryTreeVm controllerLibrary;

        #endregion
        #region Constructor
        /// <summary>
        /// Initializes a new instance of the <see cref="DeviceManagerDialogViewModel"/> class.
        /// </summary>
        /// <param name="controllersInProjectTreeVm">viewmodel of the controller tree in the project setup tab</param>
        public DeviceManagerDialogViewModel(ControllersInProjectTreeVm controllersInProjectTreeVm)
            : base(null)
        {
            // The dialog works on its own ControllersInProjectTreeVm, which shares the managers of
            // the project tree. The original is kept only so that ClearLists can copy the identify
            // setting back.
            ctrlVm = controllersInProjectTreeVm;
            devicesManager = controllersInProjectTreeVm.DevicesManager;
            sympholightConfiguration = Torverex.Base.IoC.Get<ISympholightConfigurationInternal>();
            // Goes through the property setter, so it also writes the same value back to the
            // configuration. At this point no available controllers are listed yet, so the blink
            // update has nothing to do.
            IsIdentifyAvailableControllersEnabled = sympholightConfiguration.IsAvailableControllersIdentifyModeEnabled;

            currentControllerInProjectVm = new ControllersInProjectTreeVm(null)
            {
                DevicesManager = devicesManager,
                DaliManager = controllersInProjectTreeVm.DaliManager,
                UndoRedoManager = controllersInProjectTreeVm.UndoRedoManager,
                LayoutEditor = controllersInProjectTreeVm.LayoutEditor,
                SystemModel = controllersInProjectTreeVm.SystemModel,
                SelectionManager = controllersInProjectTreeVm.SelectionManager,
                ShowFileManager = controllersInProjectTreeVm.ShowFileManager,
                IsIdentifyEnabled = controllersInProjectTreeVm.IsIdentifyEnabled,
                VideoSourceCaptureDeviceBusInterface = controllersInProjectTreeVm.VideoSourceCaptureDeviceBusInterface
            };

            // Activate is called before the handlers and the available list are set up. ClearLists
            // undoes this with Deactivate.
            ControllerInProjectVm.Activate();

            var nodeType = new ISystemDeviceType[] { SymplNodeTypes.SymplPureSalesSample };
            controllerLibrary = new ControllerLibraryTreeVm(controllersInProjectTreeVm, new ReadOnlyCollection<ISystemDeviceType>(nodeType));

            ControllerInProjectVm.UndoRedoManager.CollectionChanged += UndoRedoManager_CollectionChanged;
            ControllerInProjectVm.PropertyChanged += SelectedControllerVm_PropertyChanged;

            // Must run before GetDefaultView. The view is created over the collection, and the
            // custom sort comes next.
            SetAvailableControllers();

            availableControllersView = CollectionViewSource.GetDefaultView(availableControllers);
            ((ListCollectionView)this.AvailableController).CustomSort = new DeviceComparer();

            devicesManager.InterfacesChanged += DevicesManager_InterfacesChanged;
            devicesManager.EndpointDevicesChanged += DevicesManager_EndpointDevicesChanged;

            ControllerInProjectVm.SelectedDevices.CollectionChanged += SelectedDevices_CollectionChanged;
            AvailableController.CurrentChanged += AvailableControllers_CurrentChanged;

            this.addOnlineDeviceToShowCommand = new RelayCommand(this.OnAddOnlineDeviceToShowCommand, OnCanAddOnlineDeviceToShowCommand);
            this.replaceCommand = new RelayCommand(this.OnReplaceCommand, this.CanExecuteReplace);
            this.cancelFilterCommand = new RelayCommand(this.OnCancelFilterCommand);

            // This first sync is delayed, so it runs after construction has finished on the
            // dispatcher.
            this.SetDevices();
        }

        /// <summary>
        /// handles property changed events of the controller viewmodel
        /// </summary>
        /// <param name="sender">The sender is expected to be of type ControllerViewModel.</param>
        /// <param name="e">The event arguments are expected to provide a string valid property name property change.</param>
        private void SelectedControllerVm_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // When the identify flag of the dialog's project tree changes, only the available
            // controllers that are currently selected follow it.
            if (e.PropertyName == nameof(ControllersInProjectTreeVm.IsIdentifyEnabled))
            {
                var controllerInProjectVm = (ControllersInProjectTreeVm)sender;
                var value = controllerInProjectVm.IsIdentifyEnabled;
                // The list is sized for the worst case, in which every available controller is
                // selected.
                IList<ControllerViewModel> selectedControllers = new List<ControllerViewModel>(availableControllers.Count);

                foreach (ControllerViewModel availableController in availableControllers)
                {
                    if (availableController.IsSelected)
                    {
                        selectedControllers.Add(availableController);
                    }
                }

                // Update only selected items, otherwise there will be a many blinks.
                DisableOrEnable(selectedControllers, value);
            }
        }

        /// <summary>
        /// Signals a command change.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The event arguments are not used in this method.</param>
        private void UndoRedoManager_CollectionChanged(object sender, EventArgs e)
        {
            // Each recorded or changed undo entry adds one undo that this dialog may do, so undo
            // cannot go back past what the dialog itself did.
            outstandingUndoCount++;
        }

        #endregion
        #region Eventhandler
        /// <summary>
        /// Occurs when the current item of the available controllers collection changes.
        /// </summary>
        /// <param name="sender">
        /// The sender, who triggers the event. This is expected to be
        /// Sympholight.SetupTab.ProjectSetupTree.Controllers.ControllersInProjectTreeVmStub.AvailableControllers.View.
        /// </param>
        /// <param name="e">The event arguments are not used in the method.</param>
        private void AvailableControllers_CurrentChanged(object sender, EventArgs e)
        {
            // The replace state is cached here and in SelectedDevices_CollectionChanged, because
            // CanExecuteReplace reads only the cached flag.
            isUnoModeActive = this.IsReplacePossible();
            if (isIdentifyAvailableControllersEnabled)
            {
                // Enables the blink for the selected items and turns it off for all others, so
                // only the current selection blinks.
                DisableOrEnable(AvailableController, true);
            }
        }

        /// <summary>
        /// Representation of the event handling of changed, selected devices at the controller in project viewmodel.
        /// </summary>
        /// <param name="sender">
        /// sender argument of type Sympholight.SetupTab.ProjectSetupTree.Controllers.ControllersInProjectTreeVmStub.SelectedDevices.
        /// </param>
        /// <param name="e">The e paraemter is not used in the method.</param>
        private void SelectedDevices_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            isUnoModeActive = this.IsReplacePossible();
        }

        /// <summary>
        /// Determines whether the replace command can be executed.
        /// </summary>
        /// <param name="obj">The obj is not used in the method.</param>
        /// <returns>
        /// A state whether replacing is possible as bool.
        /// </returns>
        private bool CanExecuteReplace(object obj)
        {
            return isUnoModeActive;
        }

        /// <summary>
        /// Determines whether exactly one device of the same type as the current available controller is selected in the project.
        /// </summary>
        /// <returns>
        /// A value indicating whether the selected device can be replaced.
        /// </returns>
        private bool IsReplacePossible()
        {
            var replaceDevice = AvailableController.CurrentItem as NetworkDeviceViewModel;
            var selectedControllers = ControllerInProjectVm.SelectedDevices;

            // Replacing needs exactly one selected project device, an available item that is a
            // NetworkDeviceViewModel, and the very same DeviceType instance, compared by reference
            // and not by equality.
            return selectedControllers.Count == 1 && replaceDevice != null && ReferenceEquals(replaceDevice.DeviceType, selectedControllers[0].DeviceType);
        }

        /// <summary>
        /// Method resets the filter string.
        /// </summary>
        /// <param name="obj">The obj is not used in the method.</param>
        private void OnCancelFilterCommand(object obj)
        {
            // Reset filter
            this.Filter = string.Empty;
        }

        /// <summary>
        /// Methods representation of the command of checking devices to replace with selected devices.
        /// </summary>
        /// <param name="obj">The obj is expected to be of type IList of NetworkDeviceViewModel. </param>
        private void OnReplaceCommand(object obj)
        {
            var replaceDevice = AvailableController.CurrentItem as NetworkDeviceViewModel;
            var selectedControllers = ControllerInProjectVm.SelectedDevices;

            // replace devices if exactly one device of matching SystemNodeType is selected
            if (selectedControllers.Count == 1 && replaceDevice != null && ReferenceEquals(replaceDevice.DeviceType, selectedControllers[0].DeviceType))
            {
                ControllerInProjectVm.ReplaceDevice(replaceDevice, selectedControllers[0]);
            }
        }

        /// <summary>
        /// Method which represents the event handling of the checking of adding online device to show command.
        /// </summary>
        /// <param name="sender">The sender is expected to be of type IList of ControllerViewModel.</param>
        /// <returns>
        /// A state, if device is added to show, as bool.
        /// </returns>
        private static bool OnCanAddOnlineDeviceToShowCommand(object sender)
        {
            // Returns false for null, for a non-collection, or for an empty collection, so the
            // command is disabled with nothing selected.
            return (sender as System.Collections.ICollection)?.Count > 0;
        }

        #endregion
        #region Methods

        /// <summary>
        /// Method adds online devices to show with a specific bus interface type to the controller in project viewmodel and records the changes for the undo mode.
        /// </summary>
        /// <param name="controllers">
        /// The controllers is expected to be of ControllerViewModel and represent a devices collection.
        /// </param>
        private void OnAddOnlineDeviceToShowCommand(object controllers)
        {
            if (controllers is System.Collections.ICollection onlineDevices)
            {
                IList<Tuple<IManagedDevice, IBusInterfaceType>> managedDevices = new List<Tuple<IManagedDevice, IBusInterfaceType>>();

                // Adds devices tuple(device + bus interface type) to the show, with selected available controllers
                foreach (var onlineDevice in onlineDevices)
                {
                    // A non-ControllerViewModel item gives null, and the next line then throws.
                    var availableController = onlineDevice as ControllerViewModel;
                    managedDevices.Add(new Tuple<IManagedDevice, IBusInterfaceType>(availableController.ManagedDevice, availableController.BusInterfaceType));
                }

                this.AddDevicesToShow(managedDevices);
            }
        }

        /// <summary>
        /// Detaches the event handlers and releases the devices manager when the dialog is closed.
        /// </summary>
        internal void ClearLists()
        {
            if (ControllerInProjectVm != null)
            {
                // Hands the dialog's identify setting back to the project tree before this
                // dialog's view model is deactivated.
                ctrlVm.IsIdentifyEnabled = ControllerInProjectVm.IsIdentifyEnabled;
                ControllerInProjectVm.Deactivate();
                ControllerInProjectVm.UndoRedoManager.CollectionChanged -= UndoRedoManager_CollectionChanged;
                ControllerInProjectVm.SelectedDevices.CollectionChanged -= SelectedDevices_CollectionChanged;
                ControllerInProjectVm.PropertyChanged -= SelectedControllerVm_PropertyChanged;
            }

            if (devicesManager != null)
            {
                devicesManager.InterfacesChanged -= DevicesManager_InterfacesChanged;
                devicesManager.EndpointDevicesChanged -= DevicesManager_EndpointDevicesChanged;
            }

            AvailableController.CurrentChanged -= AvailableControllers_CurrentChanged;
            foreach (var device in pausedAvailableControllers.Keys)
            {
                device.LiveDeviceChanged -= this.PausedControllers;
            }

            // Nulled last. A pending delayed sync then sees null and returns without doing
            // anything.
            devicesManager = null;
        }

        /// <summary>
        /// Method representation of the state of devices, that are checked or unchecked, plus making sure that the device is from the right type.
        /// </summary>
        /// <param name="controllers">
        /// The controllers is expected to be of ControllerViewModel and collection of the available controller and online devices.
        /// </param>
        /// <param name="show">The show.</param>
        private static void DisableOrEnable(IEnumerable controllers, bool show)
        {
            if (controllers != null)
            {
                // The foreach casts every item. Any item that is not a ControllerViewModel throws
                // InvalidCastException.
                foreach (ControllerViewModel availableController in controllers)
                {
                    IManagedDevice managedDevice = availableController.ManagedDevice;
                    if (managedDevice != null)
                    {
                        // Unselected devices are always set to false, whatever the value of show.
                        if (availableController.IsSelected)
                        {
                            // show message only for selected items
                            managedDevice.IsDeviceNotificationEnabled = show;
                        }
                        else
                        {
                            // update all non selected items without show
                            managedDevice.IsDeviceNotificationEnabled = false;
                        }
                    }
                }
            }
        }
        
        /// <summary>
        /// Handles the interface changed events, by deactivation and activation of the palletes with a timeout delay.
        /// </summary>
        /// <param name="sender">
        /// The sender argument.
        /// </param>
        /// <param name="e">
        /// The e argument is not used in the method.
        /// </param>
        private void DevicesManager_InterfacesChanged(object sender, ListChangedEventArgs<IManagedDevice> e)
        {
            this.SetDevices(true);
        }

        /// <summary>
        /// Handles the endpoint devises changed events, by deactivation and activation of the palletes with a timeout delay.
        /// </summary>
        /// <param name="sender">
        /// The sender argument is not used in the method.
        /// </param>
        /// <param name="e">
        /// The e argument is not used in the method.
        /// </param>
        private void DevicesManager_EndpointDevicesChanged(object sender, ListChangedEventArgs<IManagedDevice> e)
        {
            this.SetDevices(false);
        }

        /// <summary>
        /// Collects all interfaces of the devices manager which are not part of the show as available controllers.
        /// </summary>
        private void SetAvailableControllers()
        {
            // All available devices get collected.
            var interfaces = devicesManager.GetInterfaces().Where(devices => devices.IsShowElement == false).ToArray();
            // Each interface goes into both collections and gets a LiveDeviceChanged subscription.
            // The add and remove methods keep these three in step, and the dictionary key is what
            // prevents duplicates.
            for (var index = 0; index < interfaces.Length; index += 1)
            {
                var device = interfaces[index];
                var availableController = new ControllerViewModel(device, ControllerInProjectVm, null);
                device.LiveDeviceChanged += this.PausedControllers;
                availableControllers.Add(availableController);
                // Dictionary.Add throws on a duplicate key. This relies on GetInterfaces not
                // returning the same device twice.
                pausedAvailableControllers.Add(device, availableController);
            }
        }

        /// <summary>
        /// Method to get handle paused changed events in the online detection modus and query if a device is shown already.
        /// </summary>
        /// <param name="sender">
        /// Is expected to be managed device interface.
        /// </param>
        /// <param name="eventArgs">
        /// Provides a device which could be null or not, if the ui is not active.
        /// </param>
        private void PausedControllers(object sender, Torverex.Contracts.Internal.EventArgs.ValueChangedEventArgs<ILiveDevice> eventArgs)
        {
            // LiveDeviceChanged can be raised off the UI thread. The change to the bound
            // collections is therefore sent to the dispatcher.
            DispatcherWrapper.InvokeAsync(() => this.RemoveControllers(sender, eventArgs));
        }

        /// <summary>
        /// Method to remove devices which where considered as available, but are already running in the real show.
        /// </summary>
        /// <param name="sender">
        /// Is expected to be managed device interface.
        /// </param>
        /// <param name="eventArgs">
        /// Provides a device which could be null or not, if the ui is not active.
        /// </param>
        private void RemoveControllers(object sender, Torverex.Contracts.Internal.EventArgs.ValueChangedEventArgs<ILiveDevice> eventArgs)
        {
            // Only the change from a live device to none counts, which means the interface now
            // runs in the real show. The dictionary lookup makes a second or late event a no-op.
            if (sender is IManagedInterface availableController
                && eventArgs.NewValue is null 
                && eventArgs.OldValue != null
                && this.pausedAvailableControllers.TryGetValue(availableController, out ControllerViewModel controller))
            {
                // Unsubscribes before removing, so this controller raises no further events.
                availableController.LiveDeviceChanged -= this.PausedControllers;
                pausedAvailableControllers.Remove(availableController);
                availableControllers.Remove(controller);
            }
        }

        #endregion helper

        #region Properties

        /// <summary>
        /// Gets the ICommand representation of the AddOnline devices command.
        /// </summary>
        public ICommand AddOnlineDeviceToShowCmd => this.addOnlineDeviceToShowCommand;

        /// <summary>
        /// Gets the ICommand representation of the Replace command.
        /// </summary>
        public ICommand ReplaceCmd => this.replaceCommand;
        
        /// <summary>
        /// Gets the ICommand representation of the Cancel filter command.
        /// </summary>
        public ICommand CancelFilter => this.cancelFilterCommand;

        /// <summary>
        /// Gets collectionview representing all available controllers in the network.
        /// </summary>
        public ICollectionView AvailableController => this.availableControllersView;

        /// <summary>
        /// Gets a collection of bustypes available with the selected device.
        /// </summary>
        public ControllersInProjectTreeVm ControllerInProjectVm => this.currentControllerInProjectVm;

        /// <summary>
        /// Gets a collection of available controllers types.
        /// </summary>
        public ControllerLibraryTreeVm ControllerLibraryTreeVm => this.controllerLibrary;

        /// <summary>
        /// Gets or sets a filter.
        /// </summary>
        /// <value>
        /// A filter.
        /// </value>
        public string Filter
        {
            get
            {
                return this.filter;
            }

            set
            {
                if (value != this.filter)
                {
                    this.filter = value;
                    // The Filter predicate is assigned again on every change. This makes the view
                    // refresh with the new text.
                    this.AvailableController.Filter = this.OnCanShowFiltered;
                    this.OnPropertyChanged(nameof(this.Filter));
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether "identify" available controllers or not.
        /// </summary>
        /// <value>
        /// Value indicating whether "identify" available controllers or not.
        /// </value>
        public bool IsIdentifyAvailableControllersEnabled 
        {
            get
            {
                return this.isIdentifyAvailableControllersEnabled;
            }

            set
            {
                // The config and the blink state are updated even when the value has not changed.
                this.SetProperty(ref this.isIdentifyAvailableControllersEnabled, value, "IsIdentifyAvailableControllersEnabled", false);
                DisableOrEnable(AvailableController, value);
                // Persists the choice, so the next dialog starts with the same setting.
                sympholightConfiguration.IsAvailableControllersIdentifyModeEnabled = value;
            }
        }
        #endregion

        #region internals

        #region Mehtods
        /// <summary>
        /// Adds the devices to show.
        /// </summary>
        /// <param name="managedDevices">
        /// The managed devices is expected to be of string (global uniue id) and Tuple of device managed devices and bustypes (system device type and layout descriptor).
        /// </param>
        internal void AddDevicesToShow(IList<Tuple<IManagedDevice, IBusInterfaceType>> managedDevices)
        {
            var guids = new List<Guid>();
            var devices = new List<IManagedDevice>();

            for (var x = 0; x < managedDevices.Count; x++)
            {
                // Null tuples and null devices are skipped, and a new Guid is made for each kept
                // device. The two lists therefore stay the same length and in step by index.
                if (managedDevices[x]?.Item1 != null)
                {
                    devices.Add(managedDevices[x].Item1);
                    guids.Add(Guid.NewGuid());
                }
            }

            // The uniqueness check is given the full list, nulls included. Nothing is recorded if
            // the IPs are not unique.
            if (ControllerInProjectVm.CheckUniqueControllerIPs(managedDevices))
            {
                // Recording through the undo manager raises CollectionChanged, which lets the
                // dialog undo this step once more.
                ControllerInProjectVm.UndoRedoManager.RecordCommand(new AddDummyControllerToShowCmd(devices, guids, ControllerInProjectVm.SystemModel, null));
            }
        }

        /// <summary>
        /// Removes the devices from project.
        /// </summary>
        /// <param name="managedDevices">
        /// The managed devices is expected to be of string (global uniue id) and Tuple of device managed devices and bustypes (system device type and layout descriptor).
        /// </param>
        internal void RemoveDevicesFromProject(IList<Tuple<IManagedDevice, IBusInterfaceType>> managedDevices)
        {
            var devices = new List<IManagedDevice>();
            for (var x = 0; x < managedDevices.Count; x++)
            {
                if (managedDevices[x]?.Item1 != null)
                {
                    devices.Add(managedDevices[x].Item1);
                }
            }

            ControllerInProjectVm.UndoRedoManager.RecordCommand(new Commands.Devices.RemoveDeviceCommand(devices, ControllerInProjectVm.SystemModel, null));
        }
        #endregion

        #region dropbehavior
        /// <summary>
        /// Methods is a representation of the dragging default (=> 1:1) behavior of multiselect trees with a remove controller as parent.
        /// </summary>
        /// draggedItem is expected to be of a device type.
        /// <param name="selectedItems">
        /// The selected items is expected to be of a device type list.
        /// </param>
        public void DropAvailableControllerInProject(NetworkDeviceViewModel draggedItem,IList selectedItems)
        {
            if (selectedItems != null)
            {
                IList<Tuple<IManagedDevice, IBusInterfaceType>> managedDevices = new List<Tuple<IManagedDevice, IBusInterfaceType>>();
                foreach (var selectedItem in selectedItems)
                {
                    var controllers = selectedItem as ControllerViewModel;
                    // A selected item that is not a ControllerViewModel gives null here and
                    // throws.
                    managedDevices.Add(new Tuple<IManagedDevice, IBusInterfaceType>(controllers.ManagedDevice, controllers.BusInterfaceType));
                }

                this.AddDevicesToShow(managedDevices);
            }
        }

        /// <summary>
        /// Called when [drop] gets triggered.
        /// </summary>
        /// <param name="draggedItem">The dragged item.</param>
        /// <param name="selectedItems">The selected items.</param>
        public void RemoveControllerFromProject(NetworkDeviceViewModel draggedItem, IList selectedItems)
        {
            if (selectedItems != null)
            {
                var managedDevices = new List<Tuple<IManagedDevice, IBusInterfaceType>>();
                foreach (var selectedItem in selectedItems)
                {
                    var controllerInProje = selectedItem as NetworkDeviceViewModel;
                    // A selected item that is not a NetworkDeviceViewModel gives null here and
                    // throws.
                    managedDevices.Add(new Tuple<IManagedDevice, IBusInterfaceType>(controllerInProje.ManagedDevice, controllerInProje.BusInterfaceType));
                }

                this.RemoveDevicesFromProject(managedDevices);
            }
        }

        /// <summary>
        /// Called when [drop] gets triggered.
        /// </summary>
        /// <param name="draggedType">The dragged item.</param>
        public void DropDummyControllerInProject(ControllerTypeViewModel draggedType)
        {
            ControllerInProjectVm.AddDummyControllerToShow(draggedType, null);
        }
        #endregion
        #endregion

        #region scanning methods for available controller to show

        /// <summary>
        /// Sets the devices.
        /// </summary>
        /// <param name="eventDelay">
        /// if set to <c>true</c> [event delay].
        /// </param>
        private void SetDevices(bool eventDelay = true)
        {
            if (eventDelay)
            {
                // Runs the sync later on the dispatcher, and the delayed action then waits 200 ms.
                // A burst of interface events then ends in a single sync instead of one per event.
                DispatcherWrapper.CurrentDispatcher.InvokeAsync(this.DelayDeviceSetup);
            }
            else
            {
                // Endpoint changes sync at once. This path also runs on the calling thread, not
                // through the dispatcher.
                this.DevicesChangedActionExecute();
            }
        }

        /// <summary>
        /// Synchronizes the available controllers with the devices manager after a delay.
        /// </summary>
        private void DelayDeviceSetup()
        {
            // Each new call goes through the same DelayedActionCall, so fast calls are merged into
            // one sync after 200 ms.
            this.devicesChangedAction.Execute(200, this.DevicesChangedActionExecute);
        }

        /// <summary>
        /// Synchronizes the available controllers with the interfaces currently known to the devices manager.
        /// </summary>
        private void DevicesChangedActionExecute()
        {
            var managedInterfaceDevices = this.devicesManager;
            // This is null after ClearLists, so a delayed sync that fires after the dialog closes
            // does nothing.
            if (managedInterfaceDevices == null)
            {
                return;
            }

            try
            {   // Compares the list of new found avaiable devices with the existing added devices.
                // Gets and updates the available network devices, and gets and updates the added network devices.
                var myCurrentInterfaces = managedInterfaceDevices.GetInterfaces().Where(device => device.IsShowElement == false).ToArray();
                var myCurrentDevices = managedInterfaceDevices.GetEndpointDevices()
                    .Where(device => !device.IsShowElement
                        && device.DeviceType.LayoutDescriptor != null
                        && device.DeviceType == SymplTraceDeviceTypes.SymplTraceSensor)
                    .ToArray();

                // A set is built by the list of already known devices.
                var toAdd = new HashSet<IManagedDevice>(this.pausedAvailableControllers.Keys);
                // Starts from the interfaces reported now and strips out those already listed.
                // What is left is new and must be added. For example, if A, B and C are listed and
                // A, B and D are reported, C is removed and D is added.
                var currentInterfaces = new HashSet<IManagedDevice>(myCurrentInterfaces);
                currentInterfaces.ExceptWith(toAdd);
                toAdd.ExceptWith(myCurrentInterfaces);
                // An interface that now also shows up as a matching trace sensor endpoint is kept
                // and not removed.
                toAdd.ExceptWith(myCurrentDevices);

                // Seperates the lost (toAdd) and new found (currentInterfaces) devices from each other.
                var toRemove = toAdd.ToArray();
                var toAddInterfaces = currentInterfaces.ToArray();

                // Remove and add devices, after they have been refreshed.
                this.RemoveAvailableControllers(toRemove);
                this.AddAvailableControllers(toAddInterfaces);
            }
            catch (ArgumentException)
            {
                // An ArgumentException while reading the manager's collections is taken as a
                // passing state, so the whole sync runs again after 500 ms instead of failing.
                this.devicesChangedAction.Execute(500, this.DevicesChangedActionExecute);
            }
        }

        /// <summary>
        /// Adds the available controllers if not already in.
        /// </summary>
        /// <param name="myCurrentInterfaces">
        /// A complete list of available(currentInterfaces) devices.
        /// </param>
        private void AddAvailableControllers(IManagedDevice[] myCurrentInterfaces)
        {
            for (var i = 0; i < myCurrentInterfaces.Length; i++)
            {
                var device = myCurrentInterfaces[i];
                // Checks the key so an interface that is already listed is never added twice to
                // the view or the dictionary.
                if (!this.pausedAvailableControllers.ContainsKey(device))
                {
                    var managedDevice = new ControllerViewModel(device, ControllerInProjectVm, null);
                    device.LiveDeviceChanged += this.PausedControllers;
                    availableControllers.Add(managedDevice);
                    pausedAvailableControllers.Add(device, managedDevice);
                }
            }
        }

        /// <summary>
        /// Handles not found devices in the real show.
        /// </summary>
        /// <param name="myCurrentInterfaces">
        ///  A complete list of lost(toRemove) devices .
        /// </param>
        private void RemoveAvailableControllers(IManagedDevice[] myCurrentInterfaces)
        {
            for (var i = 0; i < myCurrentInterfaces.Length; i++)
            {
                var device = myCurrentInterfaces[i];
                // Devices that are not tracked are skipped, so removing the same device twice is
                // harmless.
                if (this.pausedAvailableControllers.TryGetValue(device, out ControllerViewModel managedDevice))
                {
                    device.LiveDeviceChanged -= this.PausedControllers;
                    pausedAvailableControllers.Remove(device);
                    availableControllers.Remove(managedDevice);
                }
            }
        }
        #endregion

        #region commands

        /// <summary>
        /// Undo is offered only for what this dialog itself recorded.
        /// </summary>
        public void HandleUndoCanExecute(CanExecuteRoutedEventArgs canExecuteRoutedEventArgs)
        {
            canExecuteRoutedEventArgs.CanExecute = this.outstandingUndoCount > 0 && ControllerInProjectVm.UndoRedoManager != null && ControllerInProjectVm.UndoRedoManager.CanUndo;
        }

        public void HandleRedoCanExecute(CanExecuteRoutedEventArgs canExecuteRoutedEventArgs)
        {
            canExecuteRoutedEventArgs.CanExecute = ControllerInProjectVm.UndoRedoManager != null && ControllerInProjectVm.UndoRedoManager.CanRedo;
        }

        /// <summary>
        /// Handles the undo call.
        /// </summary>
        /// <param name="executedRoutedEventArgs"> The executed routed event args.</param>
        public void HandleUndoExecuted(ExecutedRoutedEventArgs executedRoutedEventArgs)
        {
            // Changes only once, but the undo command could be called multiple times at once.
            if (this.outstandingUndoCount > 0 && ControllerInProjectVm.UndoRedoManager != null && ControllerInProjectVm.UndoRedoManager.CanUndo)
            {
                // Decremented before Undo, so a failed undo still uses up the count.
                --outstandingUndoCount;
                try
                {
                    ControllerInProjectVm.UndoRedoManager.Undo();
                }
                catch (Exception e)
                {
                    this.logger.Error(Strings.ResourceManager.GetString("Exc_UnexpectedError"), e);
                }
            }
        }

        /// <summary>
        /// Handles the redo call.
        /// </summary>
        /// <param name="executedRoutedEventArgs">
        /// The executed routed event args.
        /// </param>
        public void HandleRedoExecuted(ExecutedRoutedEventArgs executedRoutedEventArgs)
        {
            try
            {
                // Redo does not check or raise the count. It is guarded only by the catch.
                ControllerInProjectVm.UndoRedoManager.Redo();
            }
            catch (Exception e)
            {
                this.logger.Error(Strings.ResourceManager.GetString("Exc_UnexpectedError"), e);
            }
        }
        #endregion

        #region filter
 
        /// <summary>
        /// A method for the filter to search after controller type, display name and ip address.
        /// </summary>
        /// <param name="channel">
        /// A channel is the parameter input of combination of the controller and devices with a ip address and a hostname.
        /// </param>
        /// <returns>
        /// A value indicating whether or not the filtered input does match (true) or not the found text.
        /// </returns>
        private bool OnCanShowFiltered(object channel)
        {
            // The direct cast assumes that every item in the view is a ControllerViewModel.
            ControllerViewModel availableController = (ControllerViewModel)channel;

            // Name filter
            if (availableController.ControllerTypeName.IndexOf(filter, StringComparison.OrdinalIgnoreCase) < 0 &&
                (availableController.DisplayName?.IndexOf(filter, StringComparison.OrdinalIgnoreCase) < 0 || availableController.DisplayName == null))
            {
                // The IP check comes last, so a match on the type name or display name is enough
                // to show the item.
                if (availableController.Ip?.IndexOf(filter, StringComparison.OrdinalIgnoreCase) < 0 ||
                    availableController.Ip == null)
                {
                    return false;
                }
            }

            return true;
        }
        #endregion
    }
}
