/*
 * Keeps a registry of external serial Modbus devices in step with the system model, the device
 * manager and the show lifecycle, and defines the Modbus device configurations those devices use.
 * The constructor gets a Modbus manager from a factory and registers two configurations built by
 * CreateModbusConfig. It then subscribes to events from the device manager, the serial interface
 * repository, the system model and the show file manager. Endpoint and system-model events add,
 * rebind or delete ExternalModbusDevice wrappers in a dictionary keyed by system device ID.
 * Serial-interface and interface-change events bind each wrapper to the live serial interface of
 * the master node on its RS-485 bus, and show opening and finish-load events switch a shared
 * value-processing flag that new and existing wrappers follow.
 */
using Torverex.Contracts.Internal;
using Torverex.Contracts.Internal.Common;
using Torverex.Contracts.Internal.EventArgs;
using Torverex.Contracts.Internal.ShowManagement.Persistence;
using Torverex.Devices.Contracts.Internal.Configuration;
using Torverex.Devices.Contracts.Internal.Configuration.Attributes;
using Torverex.Devices.Contracts.Internal.Configuration.Descriptors;
using Torverex.Devices.Contracts.Internal.DeviceManagement;
using Torverex.Devices.Contracts.Internal.Interfaces;
using Torverex.Devices.Contracts.Internal.Interfaces.Serial;
using Torverex.Devices.Interfaces.Modbus.Topology;
using Torverex.Devices.Interfaces.Protocols.ENet.Topology;
using Torverex.Devices.Interfaces.Serial.Topology;
using Torverex.Modbus;
using Torverex.Modbus.Configs;
using Torverex.Modbus.Devices;
using Torverex.Modbus.Devices.Values;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace SympholightCore.Modbus
{
    /// <summary>
    /// Owns the ExternalModbusDevice wrappers it creates and disposes them when they are deleted,
    /// when the system model is cleared and when the manager is disposed. Callers reach wrappers
    /// through GetModbusDevice and learn of changes through ModbusDeviceAdded and
    /// ModbusDeviceRemoved.
    /// </summary>
    public class ExternalModbusManager : IDisposable
    {
        /// <summary>
        /// Services supplied through the constructor; the constructor rejects null for each one and
        /// subscribes to its events.
        /// </summary>
        readonly IDevicesManager              _devicesManager;
        readonly ISystemModel                 _systemModel;
        readonly IShowFileManager             _showFileManager;
        /// <summary>
        /// Source of live serial interfaces; both binding methods search its Interfaces list for
        /// the entry whose device ID matches a serial master node.
        /// </summary>
        readonly IFunctionalInterfaceRepository<ISerialInterface> _serialInterfaceRepository;

        /// <summary>
        /// Lock object taken by GetModbusDevice, the show lifecycle handlers and Dispose(bool)
        /// around their dictionary access.
        /// </summary>
        object                                _sync                = new object();
        /// <summary>
        /// Set on the first disposing call, so a later Dispose() passes false to Dispose(bool) and
        /// does nothing.
        /// </summary>
        bool                                  _isDisposed          = false;
        /// <summary>
        /// Wrappers keyed by system device ID. AddSerialModbusDevice checks ContainsKey before
        /// adding, so an ID maps to at most one wrapper, and a second add for the same ID returns
        /// null instead of throwing.
        /// </summary>
        readonly Dictionary<Guid, ExternalModbusDevice> _externalModbusDevices = new Dictionary<Guid, ExternalModbusDevice>();

        /// <summary>
        /// Throws ArgumentNullException for a missing service before any other work. The Modbus
        /// manager must be assigned before ModbusConfigSetup runs, because that method passes
        /// _modbusManager to CreateModbusConfig. Value processing starts enabled, so wrappers
        /// created before any show is opened process values at once.
        /// </summary>
        public ExternalModbusManager(
                IShowFileManager         showFileManager,
                IDevicesManager          devicesManager,
                ISystemModel             systemModel,
                IFunctionalInterfaceRepository<ISerialInterface> serialInterfaceRepository)
        {
            _showFileManager              = showFileManager ?? throw new ArgumentNullException(nameof(showFileManager));
            _devicesManager               = devicesManager ?? throw new ArgumentNullException(nameof(devicesManager));
            _systemModel                  = systemModel ?? throw new ArgumentNullException(nameof(systemModel));
            _serialInterfaceRepository    = serialInterfaceRepository ?? throw new ArgumentNullException(nameof(serialInterfaceRepository));

            _modbusManager = ModbusManagerFactory.GetModbusManager();
            _canDoValueProcessing = true;

            // Runs before any handler is attached, so both device configurations are already
            // registered when the first device event can arrive.
            this.ModbusConfigSetup();

            // Endpoint list changes add, delete or rebind Modbus devices, and interface list
            // changes rebind the devices behind an updated serial node; the muted, live-device and
            // instance handlers make no change to the registry.
            _devicesManager.EndpointDevicesChanged += this.OnEndpointDevicesChanged;
            _devicesManager.InterfacesChanged += this.OnInterfacesChanged;
            _devicesManager.IsMutedChanged += this.OnDevicesManagerIsMutedChanged;
            _devicesManager.LiveDeviceAdded += this.OnLiveDeviceAdded;
            _devicesManager.LiveDeviceRemoved += this.OnLiveDeviceRemoved;
            _devicesManager.SympholightInstancesChanged += this.OnSympholightInstancesChanged;

            // A newly added live serial interface triggers a rebind of the Modbus devices on the
            // bus of the master node that owns it.
            _serialInterfaceRepository.InterfaceAdded += OnSerialInterfaceAdded;

            // System-model events copy attribute edits into wrappers and remove wrappers when
            // devices are deleted or the model is cleared; DeviceConnected rebinds a Modbus
            // endpoint as it joins a bus.
            _systemModel.AttributeChanged += OnSystemModelAttributeChanged;
            _systemModel.DeviceConnected += OnSystemModelDeviceConnected;
            _systemModel.Cleared += OnSystemModelCleared;
            _systemModel.DeviceDeleted += OnSystemModelDeviceDeleted;


            // Show lifecycle: creating a show deletes every wrapper, opening one suspends value
            // processing and finishing the load resumes it.
            _showFileManager.ShowCreating += showFileManager_ShowCreating;
            _showFileManager.ShowOpening += showFileManager_ShowOpening;
            _showFileManager.FinishLoad += showFileManager_FinishLoad;
        }

        private void OnSystemModelDeviceDeleted(object sender, SystemDeviceEventArgs e)
        {
            foreach (var systemDevice in e.Devices)
            {
                // Only deleted devices of the serial Modbus endpoint type are passed on; IDs
                // without a wrapper are harmless because DeleteModbusDevice just returns false for
                // them.
                if (systemDevice.Type == SerialRs485EndpointTypes.SerialModbusDevice)
                {
                    this.DeleteModbusDevice(systemDevice.ID);
                }
            }
        }

        /// <summary>
        /// Resets the registry when the system model is emptied. All devices in the Modbus manager
        /// are first marked inactive, then each wrapper is disposed and the manager's device entry
        /// with the same system device ID is deleted. Unlike DeleteModbusDevice, no
        /// ModbusDeviceRemoved event is raised on this path.
        /// </summary>
        private void OnSystemModelCleared(object sender, EventArgs e)
        {
            this.ModbusManager.SetAllDevicesIsActive(false);

            // Enumerating the dictionary directly works here because nothing is removed from it
            // inside the loop; the entries are dropped together by Clear afterwards.
            foreach (var kvp in _externalModbusDevices)
            {
                var externalModbusDevice = kvp.Value;

                externalModbusDevice.Dispose();

                // The dictionary key doubles as the ID of the device in the Modbus manager's
                // device list, so the same Guid removes both entries.
                this.ModbusManager.ModbusDevices.DeleteModbusDevice(kvp.Key);
            }

            _externalModbusDevices.Clear();
        }

        /// <summary>
        /// The live serial interface of a serial node appearing binds the Modbus devices on the
        /// node's RS-485 line to it.
        /// </summary>
        private void OnSerialInterfaceAdded(object sender, ValueEventArgs<ISerialInterface> e)
        {
            // The interface's own device is treated as a candidate master node;
            // SetSerialInterfaceBySerialMasterDevice returns at once when it is not a serial node.
            this.SetSerialInterfaceBySerialMasterDevice(_devicesManager.GetManagedDevice(e.Value.Device));
        }

        private void OnSystemModelDeviceConnected(object sender, BusRoleEventArgs e)
        {
            // Connections with no device behind the bus interface are ignored, as are devices of
            // any type other than the serial Modbus endpoint.
            if (e.BusInterface?.Device != null)
            {
                if (e.BusInterface?.Device.Type == SerialRs485EndpointTypes.SerialModbusDevice)
                {
                    // The system-model device is converted to its managed device, which the
                    // endpoint-side binding method needs for its type check and SystemDeviceID
                    // lookup.
                    var managedDevice = _devicesManager.GetManagedDevice(e.BusInterface?.Device);

                    this.SetSerialInterfaceBySerialEndpointDevice(managedDevice);
                }
            }
        }

 
        #region Dispose

        /// <summary>
        /// Every call after the first passes false, since Dispose(bool) sets _isDisposed, so
        /// repeated calls change nothing.
        /// </summary>
        public void Dispose()
        {
            Dispose(!_isDisposed);
        }

        /// <summary>
        /// All work happens in the disposing branch. Wrappers are disposed under the lock first,
        /// event handlers are detached next, and the Modbus manager is released last, after the
        /// wrappers that were constructed with it.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Set before any cleanup, so a nested or later Dispose() call finds it true and
                // passes false.
                _isDisposed = true;

                lock (_sync)
                {
                    foreach (var kvp in _externalModbusDevices)
                    {
                        var externalModbusDevice = kvp.Value;

                        externalModbusDevice.Dispose();
                    }

                    // Wrappers are only disposed and dropped from the dictionary here; their
                    // entries in the Modbus manager's device list are not deleted one by one as in
                    // OnSystemModelCleared.
                    _externalModbusDevices.Clear();
                }




                _showFileManager.PrepareLoad            -= showFileManager_ShowOpening;
                _showFileManager.FinishLoad             -= showFileManager_FinishLoad;


                // Detaching the device manager handlers stops further endpoint, interface and
                // live-device events from reaching this instance after disposal.
                _devicesManager.EndpointDevicesChanged -= this.OnEndpointDevicesChanged;
                _devicesManager.InterfacesChanged       -= this.OnInterfacesChanged;
                _devicesManager.IsMutedChanged          -= this.OnDevicesManagerIsMutedChanged;
                _devicesManager.LiveDeviceAdded         -= this.OnLiveDeviceAdded;
                _devicesManager.LiveDeviceRemoved       -= this.OnLiveDeviceRemoved;
                _devicesManager.SympholightInstancesChanged -= this.OnSympholightInstancesChanged;

                _serialInterfaceRepository.InterfaceAdded -= this.OnSerialInterfaceAdded;

                // System-model handlers are detached as well, so attribute edits and deletions no
                // longer touch the emptied dictionary.
                _systemModel.AttributeChanged -= this.OnSystemModelAttributeChanged;
                _systemModel.DeviceConnected -= this.OnSystemModelDeviceConnected;
                _systemModel.Cleared -= this.OnSystemModelCleared;
                _systemModel.DeviceDeleted -= this.OnSystemModelDeviceDeleted;



                // Returns the manager to the factory that supplied it in the constructor; it is
                // passed by reference, so the factory may change the field.
                ModbusManagerFactory.DisposeModbusManager(ref _modbusManager);

            }
        }
        #endregion

        /// <summary>
        /// Set in the constructor from ModbusManagerFactory and handed back to that factory in
        /// Dispose(bool).
        /// </summary>
        private IModbusManager _modbusManager;
        public IModbusManager ModbusManager { get { return _modbusManager; } }
        /// <summary>
        /// Exposes the Modbus manager's configuration list, which holds the two configurations
        /// registered by ModbusConfigSetup.
        /// </summary>
        public IReadOnlyList<IDeviceConfig> DeviceConfigs { get { return this.ModbusManager.DeviceConfigs.Configs; } }

        /// <summary>
        /// True except while a show is being opened: ShowOpening clears it and FinishLoad sets it
        /// again. AddSerialModbusDevice passes the current value to each new wrapper, so a device
        /// created during a load starts with processing off.
        /// </summary>
        private bool _canDoValueProcessing;


        /// <summary>
        /// Raised by AddSerialModbusDevice after the wrapper is stored. Clearing the system model
        /// or disposing the manager drops wrappers without raising either event.
        /// </summary>
        public event EventHandler<ExternalModbusDeviceEventArgs> ModbusDeviceAdded;
        /// <summary>
        /// Raised by DeleteModbusDevice after the entry is removed but before the wrapper is
        /// disposed.
        /// </summary>
        public event EventHandler<ExternalModbusDeviceEventArgs> ModbusDeviceRemoved;

        /// <summary>
        /// Returns the wrapper for a system device ID, or null when there is none, since
        /// TryGetValue leaves the out value at its default on a miss.
        /// </summary>
        public ExternalModbusDevice GetModbusDevice(Guid deviceId)
        {
            lock (_sync)
            {
                ExternalModbusDevice modbusDevice;
                _externalModbusDevices.TryGetValue(deviceId, out modbusDevice);
                return modbusDevice;
            }
        }

        /// <summary>
        /// Creates and registers a wrapper for a managed serial Modbus endpoint. Returns null when
        /// the device is null, of another type, has no system device, already has a wrapper, or
        /// lacks a Modbus serial bus interface, so a null result does not tell the caller whether
        /// the device is already registered.
        /// </summary>
        public ExternalModbusDevice AddSerialModbusDevice(IManagedDevice managedDevice)
        {
            if (managedDevice == null)
                return null;

            if (managedDevice.DeviceType != SerialRs485EndpointTypes.SerialModbusDevice)
                return null;

            ExternalModbusDevice newModbusDevice = null;

            var systemDevice = managedDevice.SystemDevice;
            if (systemDevice == null)
                return null;

            // A known ID skips creation and leaves newModbusDevice null, so the existing wrapper
            // is neither replaced nor returned.
            if (!_externalModbusDevices.ContainsKey(managedDevice.SystemDeviceID))
            {
                // A wrapper is only made when the system device yields a Modbus serial bus
                // interface; otherwise the call returns null and no event is raised.
                var modbusBusInterface = systemDevice.FindSoleInterface(ModbusBusSerialInterface.Type);
                if (modbusBusInterface != null)
                {
                    // The wrapper takes the current processing flag, so one created between
                    // ShowOpening and FinishLoad starts disabled and is switched on by the
                    // FinishLoad loop.
                    newModbusDevice = new ExternalModbusDevice(_canDoValueProcessing, managedDevice,  ModbusManager);

                    // SystemDeviceID is the key that every other lookup in this class uses,
                    // whether it starts from a managed device, a system device or an attribute
                    // owner.
                    _externalModbusDevices.Add(managedDevice.SystemDeviceID, newModbusDevice);

                    // Raised after the dictionary insert, so handlers can already find the new
                    // device through GetModbusDevice.
                    this.ModbusDeviceAdded?.Invoke(this, new ExternalModbusDeviceEventArgs(newModbusDevice));
                }
            }
        

            return newModbusDevice;
        }

        /// <summary>
        /// Binds each OnSyn485 wrapper on a serial node's RS-485 line to that node's live serial
        /// interface. The path runs master interface, bus, endpoint role, then endpoint interfaces.
        /// Each endpoint whose device is a serial Modbus device with a wrapper is bound to the live
        /// interface whose device ID equals the master's SystemDeviceID, or set to null when no
        /// such live interface exists. A device that is not a serial node, or a missing link in
        /// that chain, ends the call with no change.
        /// </summary>
        public void SetSerialInterfaceBySerialMasterDevice(IManagedDevice managedMasterDevice)
        {
            if (managedMasterDevice.DeviceType != SymplNodeTypes.SymplSerial)
                return;

            if (managedMasterDevice.SystemDevice != null)
            {
                // The serial node's RS-485 master interface leads to the bus shared with its
                // endpoints; without a bus connection nothing is bound.
                var serialMasterInterface = managedMasterDevice.SystemDevice.FindSoleInterface(SerialRs485MasterBusInterface.Type);
                if (serialMasterInterface?.BusConnection?.Bus != null)
                {
                    // The endpoint role of that bus lists the bus interfaces of the endpoints
                    // attached to the same RS-485 line.
                    var serialChannelEndpointRole = serialMasterInterface.BusConnection.Bus.GetRole(SerialRs485Bus.EndpointRole);
                    if (serialChannelEndpointRole != null)
                    {
                        foreach (var serialChannelEndpointInterface in serialChannelEndpointRole.Devices)
                        {
                            // Only RS-485 endpoint interfaces whose device is a serial Modbus
                            // device qualify; devices without a wrapper are then skipped by the
                            // lookup below.
                            if (serialChannelEndpointInterface.Type == SerialRs485EndpointBusInterface.Type
                                && serialChannelEndpointInterface.Device != null
                                && serialChannelEndpointInterface.Device.Type == SerialRs485EndpointTypes.SerialModbusDevice
                                )
                            {
                                ExternalModbusDevice found_extDev;
                                // The endpoint's system device ID is the registry key, matching
                                // the key that AddSerialModbusDevice stored.
                                if (_externalModbusDevices.TryGetValue(serialChannelEndpointInterface.Device.ID, out found_extDev))
                                {
                                    if (found_extDev.ProtocolType != ModbusProtocolType.OnSyn485)
                                    {
                                        // Only this endpoint is skipped; endpoints listed after a
                                        // non-OnSyn485 device are still bound.
                                        continue;
                                    }

                                    // Linear search over all live serial interfaces; the first one
                                    // whose device ID matches the master is used.
                                    bool found = false;
                                    foreach (var liveSerialInterface in _serialInterfaceRepository.Interfaces)
                                    {
                                        if (liveSerialInterface.Device.ID == managedMasterDevice.SystemDeviceID)
                                        {
                                            found_extDev.SetLiveSerialInterface(liveSerialInterface);
                                            found = true;
                                            break;
                                        }
                                    }

                                    // Setting null when no live interface matches means a rebind
                                    // also removes an earlier binding of this endpoint.
                                    if (!found)
                                    {
                                        found_extDev.SetLiveSerialInterface(null);
                                    }

                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Works in the opposite direction to SetSerialInterfaceBySerialMasterDevice: from one
        /// serial Modbus endpoint it finds the master interfaces on the same RS-485 bus and binds
        /// the endpoint's wrapper to the live serial interface of a serial-node master. Both bus
        /// roles must exist, though only the master role is walked. With several serial-node
        /// masters on the bus each rebinds in turn, so the last one in the role list decides the
        /// binding, including null when it has no live interface.
        /// </summary>
        public void SetSerialInterfaceBySerialEndpointDevice(IManagedDevice managedEndpointDevice)
        {
            if (managedEndpointDevice.DeviceType != SerialRs485EndpointTypes.SerialModbusDevice)
                return;

            if (managedEndpointDevice.SystemDevice != null)
            {
                // The endpoint's own RS-485 interface leads to the bus; an endpoint not connected
                // to a bus is left as it is.
                var serialModbusEndpointInterface = managedEndpointDevice.SystemDevice.FindSoleInterface(SerialRs485EndpointBusInterface.Type);
                if (serialModbusEndpointInterface?.BusConnection?.Bus != null)
                {
                    var serialChannelMasterRole = serialModbusEndpointInterface.BusConnection.Bus.GetRole(SerialRs485Bus.MasterRole);
                    var serialChannelEndpointRole = serialModbusEndpointInterface.BusConnection.Bus.GetRole(SerialRs485Bus.EndpointRole);
                    if (serialChannelMasterRole != null && serialChannelEndpointRole != null)
                    {
                        foreach (var serialChannelMasterInterface in serialChannelMasterRole.Devices)
                        {
                            // Only RS-485 master interfaces belonging to a serial node count as
                            // masters for binding.
                            if (serialChannelMasterInterface.Type == SerialRs485MasterBusInterface.Type
                                && serialChannelMasterInterface.Device != null
                                && serialChannelMasterInterface.Device.Type == SymplNodeTypes.SymplSerial
                                )
                            {
                                ExternalModbusDevice found_extDev;
                                // The lookup uses the endpoint's ID, so the same wrapper is found
                                // for every master, and an endpoint without a wrapper does nothing
                                // at all.
                                if (_externalModbusDevices.TryGetValue(managedEndpointDevice.SystemDeviceID, out found_extDev))
                                {
                                    // A non-OnSyn485 wrapper ends the whole call, because every
                                    // remaining master would find the same wrapper.
                                    if (found_extDev.ProtocolType != ModbusProtocolType.OnSyn485)
                                    {
                                        return;
                                    }

                                    bool found = false;
                                    foreach (var liveSerialInterface in _serialInterfaceRepository.Interfaces)
                                    {
                                        // Compares with the master node's device ID, the same ID
                                        // that the master-side method compares with
                                        // SystemDeviceID.
                                        if (liveSerialInterface.Device.ID == serialChannelMasterInterface.Device.ID)
                                        {
                                            found_extDev.SetLiveSerialInterface(liveSerialInterface);
                                            found = true;
                                            break;
                                        }
                                    }

                                    if (!found)
                                    {
                                        // When this master has no live serial interface, any
                                        // binding set by an earlier master in the loop is replaced
                                        // by null.
                                        found_extDev.SetLiveSerialInterface(null);
                                    }

                                }
                            }
                        }
                    }
                }
            }

        }

        /// <summary>
        /// Deletes an external Modbus device
        /// </summary>
        /// <param name="id">System device id</param>
        public bool DeleteModbusDevice(Guid id)
        {
            ExternalModbusDevice vmod;
            // IDs without a wrapper return false and raise nothing.
            if (_externalModbusDevices.TryGetValue(id, out vmod))
            {
                // Removed before the event, so a handler that calls GetModbusDevice with this ID
                // already gets null, while the wrapper it receives is not yet disposed.
                _externalModbusDevices.Remove(id);

                this.ModbusDeviceRemoved?.Invoke(this, new ExternalModbusDeviceEventArgs(vmod));

                // Disposed only after the handlers have run; the call returns true only when a
                // wrapper existed.
                vmod.Dispose();

                return true;
            }

            return false;
        }


        /// <summary>
        /// Re-enables value processing once a show has finished loading and pushes the flag to each
        /// existing wrapper under the lock; wrappers added later take it from the field.
        /// </summary>
        private void showFileManager_FinishLoad(object sender, EventArgs e)
        {
            _canDoValueProcessing = true;
            lock (_sync)
            {
                foreach (var kvp in _externalModbusDevices)
                {
                    kvp.Value.SetCanDoValueProcessing(_canDoValueProcessing);
                }
            }
        }



        /// <summary>
        /// Disables value processing on each wrapper while a show is opening; wrappers created
        /// before FinishLoad receive the cleared flag through AddSerialModbusDevice.
        /// </summary>
        private void showFileManager_ShowOpening(object sender, EventArgs e)
        {
            _canDoValueProcessing = false;
            lock (_sync)
            {
                foreach (var kvp in _externalModbusDevices)
                {
                    kvp.Value.SetCanDoValueProcessing(_canDoValueProcessing);
                }
            }            
        }

        /// <summary>
        /// Deletes every wrapper when a new show is created, raising ModbusDeviceRemoved for each
        /// one; the CancelEventArgs is not read or changed.
        /// </summary>
        private void showFileManager_ShowCreating(object sender, CancelEventArgs e)
        {
            lock (_sync)
            {
                // Keys are copied to an array first because DeleteModbusDevice removes entries,
                // and changing a Dictionary while enumerating its Keys collection throws
                // InvalidOperationException.
                var dict_keys_toArray = _externalModbusDevices.Keys.ToArray();
                foreach (var id in dict_keys_toArray)
                {
                    // ModbusDeviceRemoved handlers run while _sync is held; a handler on this
                    // thread can still call GetModbusDevice because Monitor locks are re-entrant.
                    DeleteModbusDevice(id);
                }
            }
        }

        /// <summary>
        /// Copies edits of Modbus bus-interface attributes into the matching wrapper. Attributes
        /// whose owner is missing, of another interface type, not an IBusInterface or not attached
        /// to a device are ignored, as are devices without a wrapper. Each known descriptor updates
        /// one wrapper member, and any other descriptor changes nothing.
        /// </summary>
        private void OnSystemModelAttributeChanged(object sender, AttributeEventArgs e)
        {
            if (e.Attribute.Owner == null)
                return;

            // Both the generic and the serial Modbus interface types pass this filter, because the
            // config ID, active flag and values setup use the generic descriptors while the bus ID
            // uses the serial one.
            if (e.Attribute.Owner.Type != ModbusBusGenericInterface.Type
                && e.Attribute.Owner.Type != ModbusBusSerialInterface.Type
                )
                return;

            var busInterface = e.Attribute.Owner as IBusInterface;
            if (busInterface == null)
                return;

            if (busInterface.Device == null)
                return;

            // The owning device's ID is the registry key, so only devices that already have a
            // wrapper react to attribute edits.
            var deviceId = busInterface.Device.ID;
            ExternalModbusDevice externalModbusDevice;
            if (_externalModbusDevices.TryGetValue(deviceId, out externalModbusDevice))
            {
                if (e.Attribute.Descriptor == ModbusBusGenericInterface.AttributeConfigId)
                {
                    // Unboxing needs the exact boxed type: GetValue must return a Guid here, a
                    // byte for the bus ID and a bool for the active flag, or an
                    // InvalidCastException is thrown.
                    externalModbusDevice.DeviceConfigId = (Guid)e.Attribute.GetValue();
                }
                else if (e.Attribute.Descriptor == ModbusBusSerialInterface.AttributeBusId)
                {
                    externalModbusDevice.BusId = (byte)e.Attribute.GetValue();
                }
                else if (e.Attribute.Descriptor == ModbusBusGenericInterface.AttributeActive)
                {
                    externalModbusDevice.IsActive = (bool)e.Attribute.GetValue();
                }
                else if (e.Attribute.Descriptor == ModbusBusGenericInterface.AttributeValuesSetup)
                {
                    // A values-setup change has no value to copy; the wrapper is only asked to
                    // recompute its refresh time.
                    externalModbusDevice.UpdateRefreshTime();
                }
            }
        }


        private void OnSympholightInstancesChanged(object sender, EventArgs e)
        {
        }

        private void OnLiveDeviceAdded(object sender, ValueEventArgs<ILiveDevice> e)
        {
            var managedInterface = _devicesManager.GetManagedInterface(e.Value);
            if (managedInterface != null)
            {
                var systemDevice = (managedInterface as IManagedDevice).SystemDevice;
                if (systemDevice != null)
                {
                    foreach (var busInterface in systemDevice.BusInterfaces)
                    {
                        IBusRoleDescriptor busRoleDescriptor = busInterface?.BusConnection?.Description;
                    }
                }
            }
        }

        private void OnLiveDeviceRemoved(object sender, ValueEventArgs<ILiveDevice> e)
        {
            var managedInterface = _devicesManager.GetManagedInterface(e.Value);
        }

        private void OnDevicesManagerIsMutedChanged(object sender, bool e)
        {
        }

        /// <summary>
        /// Reacts to changes in the managed interface list. For Update actions on a serial node it
        /// rebinds the Modbus devices on that node's RS-485 line; other actions and device types
        /// make no change to the registry.
        /// </summary>
        private void OnInterfacesChanged(
                        object                     sender,
                        ListChangedEventArgs<IManagedDevice> e)
        {
            // NewItems is checked for null, so changes that carry no new items are skipped.
            if (e.NewItems != null)
            {
                foreach (var item in e.NewItems)
                {
                    string logLine = $"ExternalModbusManager.OnEndpointDevicesChanged {item.DeviceType.DisplayName}";
                    if (e.Action == ListAction.Update)
                    {
                        logLine += (item.IsOnline) ? " *Online*" : " *Offline*";
                        logLine += " "+ item.LiveName;
                        // Only serial nodes can be masters, which matches the type check at the
                        // start of SetSerialInterfaceBySerialMasterDevice.
                        if (item.DeviceType == SymplNodeTypes.SymplSerial )
                        {
                            this.SetSerialInterfaceBySerialMasterDevice(item);
                        }
                    }

                    logLine += (item.LiveDevice != null) ?" " + item.LiveDevice.DeviceType.ToString() : " <no live>";
                }
            }
        }

        /// <summary>
        /// Routes endpoint list changes: Add creates wrappers, Remove deletes them by
        /// SystemDeviceID, and Update rebinds each serial Modbus endpoint to its master's live
        /// serial interface. Items of other device types, and any other action, are ignored.
        /// </summary>
        private void OnEndpointDevicesChanged(
                        object                     sender,
                        ListChangedEventArgs<IManagedDevice> e)
        {
            switch (e.Action)
            {
                case ListAction.Add:
                    foreach (var item in e.NewItems)
                    {
                        if (item.DeviceType == SerialRs485EndpointTypes.SerialModbusDevice)
                        {
                            // The result is discarded; a repeated Add for a known ID produces no
                            // second wrapper, because AddSerialModbusDevice returns null for it.
                            this.AddSerialModbusDevice(item);
                        }
                    }
                    break;

                case ListAction.Remove:
                    foreach (var item in e.OldItems)
                    {
                        if (item.DeviceType == SerialRs485EndpointTypes.SerialModbusDevice)
                        {
                            // Deletion goes through DeleteModbusDevice, so ModbusDeviceRemoved is
                            // raised before the wrapper is disposed.
                            this.DeleteModbusDevice(item.SystemDeviceID);
                        }
                    }
                    break;

                case ListAction.Update:
                    foreach (var item in e.NewItems)
                    {
                        if (item.DeviceType == SerialRs485EndpointTypes.SerialModbusDevice)
                        {
                            // An updated endpoint, for example one moved to another bus, is bound
                            // again from its own side of the bus.
                            this.SetSerialInterfaceBySerialEndpointDevice(item);
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Builds one Modbus device configuration and adds it to the manager's DeviceConfigs. Each
        /// read value is an Integer read from input registers; the per-channel target is an
        /// unsigned short written to a holding register. Device-wide status values come first, then
        /// a block of values for each channel at a stride of 0x100 registers, and finally an
        /// AccessGroup that becomes the default group. settingsRegisters adds one more register
        /// pair per channel, and createChannelGroups switches the last two arguments of most
        /// values.
        /// </summary>
        static void CreateModbusConfig(IModbusManager defineModbusDevice
                    , Guid id
                    , string displayName
                    , int numChannels
                    , bool settingsRegisters
                    , bool createChannelGroups
                    )
        {
            // The configuration's default refresh time is 250, the same figure that each read
            // value passes below.
            var deviceConfig = defineModbusDevice.Factory.CreateDeviceConfig(id
                                , displayName
                                , defaultRefreshTime: 250);

            // Collects the identifiers for the AccessGroup built at the end: the device-wide
            // values plus, per channel, the zero-to-level value, the fitting response mode when
            // present, and the target.
            List<string> allValueConfigIdentifiers = new List<string>();

            string tempValueIdentifier;

            // Each read value spans two consecutive registers given as four byte mappings, higher
            // register first (high byte, then low), then the lower one.
            tempValueIdentifier = _valueId_DmxPortStatus;
            // With createChannelGroups true a value gets 0.001 and an empty string as its last two
            // arguments, otherwise 1 and its display name; both calls in ModbusConfigSetup pass
            // true.
            deviceConfig.ValueConfigs.AddValueConfig(
                defineModbusDevice.Factory.CreateValueConfig(
                                tempValueIdentifier,
                                "DMX Port status",
                                "",
                                ModbusValueType.Integer,
                                ModbusReadFunction.InputRegister,
                                ModbusWriteFunction.None,
                                ModbusDotNetByteOrder.CdBaAfNe,
                                new[]
                                {
                                    defineModbusDevice.Factory.CreateByteAddressMapping(4097, HighLow.High),
                                    defineModbusDevice.Factory.CreateByteAddressMapping(4097, HighLow.Low),
                                    defineModbusDevice.Factory.CreateByteAddressMapping(4096, HighLow.High),
                                    defineModbusDevice.Factory.CreateByteAddressMapping(4096, HighLow.Low),
                                },
                                new IValueRefreshTime[] { },  //array
                                250,
                                createChannelGroups ? 0.001 : 1,
                                createChannelGroups ? "" : "DMX Port status"
                                ));
            allValueConfigIdentifiers.Add(tempValueIdentifier);


            // The device-wide values sit in consecutive register pairs: 4096/4097, then 4098/4099,
            // then 4100/4101.
            tempValueIdentifier = _valueId_GborrowerStatus;
            deviceConfig.ValueConfigs.AddValueConfig(
                defineModbusDevice.Factory.CreateValueConfig(
                                tempValueIdentifier,
                                "Gborrow Status",
                                "",
                                ModbusValueType.Integer,
                                ModbusReadFunction.InputRegister,
                                ModbusWriteFunction.None,
                                ModbusDotNetByteOrder.CdBaAfNe,
                                new[]
                                {
                                    defineModbusDevice.Factory.CreateByteAddressMapping(4099, HighLow.High),
                                    defineModbusDevice.Factory.CreateByteAddressMapping(4099, HighLow.Low),
                                    defineModbusDevice.Factory.CreateByteAddressMapping(4098, HighLow.High),
                                    defineModbusDevice.Factory.CreateByteAddressMapping(4098, HighLow.Low),
                                },
                                new IValueRefreshTime[] { },  //array
                                250,
                                createChannelGroups ? 0.001 : 1,
                                createChannelGroups ? "" : "Gborrow Status"
                                ));
            allValueConfigIdentifiers.Add(tempValueIdentifier);

            tempValueIdentifier = _valueId_EthernetStatus;
            deviceConfig.ValueConfigs.AddValueConfig(
                defineModbusDevice.Factory.CreateValueConfig(
                                tempValueIdentifier,
                                "Ethernet Status",
                                "",
                                ModbusValueType.Integer,
                                ModbusReadFunction.InputRegister,
                                ModbusWriteFunction.None,
                                ModbusDotNetByteOrder.CdBaAfNe,
                                new[]
                                {
                                    defineModbusDevice.Factory.CreateByteAddressMapping(4101, HighLow.High),
                                    defineModbusDevice.Factory.CreateByteAddressMapping(4101, HighLow.Low),
                                    defineModbusDevice.Factory.CreateByteAddressMapping(4100, HighLow.High),
                                    defineModbusDevice.Factory.CreateByteAddressMapping(4100, HighLow.Low),
                                },
                                new IValueRefreshTime[] { },  //array
                                250,
                                createChannelGroups ? 0.001 : 1,
                                createChannelGroups ? "" : "Ethernet Status"
                                ));
            allValueConfigIdentifiers.Add(tempValueIdentifier);

            // A fourth device-wide pair at 4102/4103 exists only when there are more than four
            // channels, so the 8-channel configuration has four device-wide values and the
            // 4-channel one has three.
            if (numChannels > 4)
            {
                tempValueIdentifier = _valueId_DmxPortStatus_Additional;
                deviceConfig.ValueConfigs.AddValueConfig(
                defineModbusDevice.Factory.CreateValueConfig(
                                tempValueIdentifier,
                                "Ethernet Status",
                                "",
                                ModbusValueType.Integer,
                                ModbusReadFunction.InputRegister,
                                ModbusWriteFunction.None,
                                ModbusDotNetByteOrder.CdBaAfNe,
                                new[]
                                {
                                    defineModbusDevice.Factory.CreateByteAddressMapping(4103, HighLow.High),
                                    defineModbusDevice.Factory.CreateByteAddressMapping(4103, HighLow.Low),
                                    defineModbusDevice.Factory.CreateByteAddressMapping(4102, HighLow.High),
                                    defineModbusDevice.Factory.CreateByteAddressMapping(4102, HighLow.Low),
                                },
                                new IValueRefreshTime[] { },  //array
                                250,
                                createChannelGroups ? 0.001 : 1,
                                createChannelGroups ? "" : "Ethernet Status"
                                ));
                allValueConfigIdentifiers.Add(tempValueIdentifier);
            }

            // Channels are numbered from 1, and each identifier is a shared prefix plus that
            // number, so channel 3's target is _valueId_ChannelTarget followed by 3.
            for (int indx = 1; indx <= numChannels; indx++)
            {
                // Every value of this channel, used for the Channel# group at the end of the
                // iteration.
                List<string> channelValueConfigIdentifiers = new List<string>();
                // Worked example: channel 1 uses register offset 0 and target offset 0; channel 3
                // uses indexReg 0x200 = 512 and indexRead 2, so its level request sits at
                // 4864/4865 and its target at register 8195.
                int indexReg = (indx - 1) * 0x100;
                int indexRead = indx - 1;

                // A channel's read pairs run from 4352/4353 up to 4370/4371 plus indexReg, at most
                // twenty registers inside each 256-register stride; channel 8's last pair ends at
                // 4371 + 7 * 256 = 6163, which fits the ushort cast.
                tempValueIdentifier = _valueId_ChannelLevelRequest_ + indx.ToString();
                deviceConfig.ValueConfigs.AddValueConfig(
                    defineModbusDevice.Factory.CreateValueConfig(
                                    tempValueIdentifier,
                                    "Channel Level Request",
                                    "",
                                    ModbusValueType.Integer,
                                    ModbusReadFunction.InputRegister,
                                    ModbusWriteFunction.None,
                                    ModbusDotNetByteOrder.CdBaAfNe,
                                    new[]
                                    {
                                        defineModbusDevice.Factory.CreateByteAddressMapping((ushort)(4353 + indexReg), HighLow.High),
                                        defineModbusDevice.Factory.CreateByteAddressMapping((ushort)(4353 + indexReg), HighLow.Low),
                                        defineModbusDevice.Factory.CreateByteAddressMapping((ushort)(4352 + indexReg), HighLow.High),
                                        defineModbusDevice.Factory.CreateByteAddressMapping((ushort)(4352 + indexReg), HighLow.Low),
                                    },
                                    new IValueRefreshTime[] { },  //array
                                    250,
                                    createChannelGroups ? 0.001 : 1,
                                    createChannelGroups ? "" : "Channel Level Request"
                                   ));
                channelValueConfigIdentifiers.Add(tempValueIdentifier);


                // The second pair of the block, 4354/4355 plus indexReg, follows directly after
                // the level request.
                tempValueIdentifier = _valueId_ChannelLevelOutput_ + indx.ToString();
                deviceConfig.ValueConfigs.AddValueConfig(
                    defineModbusDevice.Factory.CreateValueConfig(
                                    tempValueIdentifier,
                                    "Ethernet Status",
                                    "",
                                    ModbusValueType.Integer,
                                    ModbusReadFunction.InputRegister,
                                    ModbusWriteFunction.None,
                                    ModbusDotNetByteOrder.CdBaAfNe,
                                    new[]
                                    {
                                        defineModbusDevice.Factory.CreateByteAddressMapping((ushort)(4355 + indexReg), HighLow.High),
                                        defineModbusDevice.Factory.CreateByteAddressMapping((ushort)(4355 + indexReg), HighLow.Low),
                                        defineModbusDevice.Factory.CreateByteAddressMapping((ushort)(4354 + indexReg), HighLow.High),
                                        defineModbusDevice.Factory.CreateByteAddressMapping((ushort)(4354 + indexReg), HighLow.Low),
                                    },
                                    new IValueRefreshTime[] { },  //array
                                    250,
                                    createChannelGroups ? 0.001 : 1,
                                    createChannelGroups ? "" : "Ethernet Status"
                                    ));
                channelValueConfigIdentifiers.Add(tempValueIdentifier);

                // The raw timer value passes 1 and an empty string whatever createChannelGroups
                // is, as do the unit status sel and fitting response mode values.
                tempValueIdentifier = _valueId_ChannelRawTimerRemainder_ + indx.ToString();
                deviceConfig.ValueConfigs.AddValueConfig(
                    defineModbusDevice.Factory.CreateValueConfig(
                                    tempValueIdentifier,
                                    "Channel Raw Timer Remaining time",
                                    "",
                                    ModbusValueType.Integer,
                                    ModbusReadFunction.InputRegister,
                                    ModbusWriteFunction.None,
                                    ModbusDotNetByteOrder.CdBaAfNe,
                                    new[]
                                    {
                                        defineModbusDevice.Factory.CreateByteAddressMapping((ushort)(4357 + indexReg), HighLow.High),
                                        defineModbusDevice.Factory.CreateByteAddressMapping((ushort)(4357 + indexReg), HighLow.Low),
                                        defineModbusDevice.Factory.CreateByteAddressMapping((ushort)(4356 + indexReg), HighLow.High),
                                        defineModbusDevice.Factory.CreateByteAddressMapping((ushort)(4356 + indexReg), HighLow.Low),
                                    },
                                    new IValueRefreshTime[] { },  //array
                                    250,
                                    1,
                                    ""
                                    ));
                channelValueConfigIdentifiers.Add(tempValueIdentifier);

                // With createChannelGroups true the level timer passes 0.1, not the 0.001 used by
                // the other values that switch.
                tempValueIdentifier = _valueId_ChannelLevelTimerRemainder_ + indx.ToString();
                deviceConfig.ValueConfigs.AddValueConfig(
                    defineModbusDevice.Factory.CreateValueConfig(
                                    tempValueIdentifier,
                                    "Channel Level Timer Remaining time",
                                    "",
                                    ModbusValueType.Integer,
                                    ModbusReadFunction.InputRegister,
                                    ModbusWriteFunction.None,
                                    ModbusDotNetByteOrder.CdBaAfNe,
                                    new[]
                                    {
                                        defineModbusDevice.Factory.CreateByteAddressMapping((ushort)(4359 + indexReg), HighLow.High),
                                        defineModbusDevice.Factory.CreateByteAddressMapping((ushort)(4359 + indexReg), HighLow.Low),
                                        defineModbusDevice.Factory.CreateByteAddressMapping((ushort)(4358 + indexReg), HighLow.High),
                                        defineModbusDevice.Factory.CreateByteAddressMapping((ushort)(4358 + indexReg), HighLow.Low),
                                    },
                                    new IValueRefreshTime[] { },  //array
                                    250,
                                    createChannelGroups ? 0.1 : 1,
                                    createChannelGroups ? "" : "Channel Level Timer Remaining time"
                                    ));
                channelValueConfigIdentifiers.Add(tempValueIdentifier);

                // Pair 4360/4361 plus indexReg; besides the fitting response mode, this is the
                // only read value of a channel that also joins the AccessGroup.
                tempValueIdentifier = _valueId_ChannelZeroToLevelTranstionTime_ + indx.ToString();
                deviceConfig.ValueConfigs.AddValueConfig(
                    defineModbusDevice.Factory.CreateValueConfig(
                                    tempValueIdentifier,
                                    "Gborrow Status",
                                    "",
                                    ModbusValueType.Integer,
                                    ModbusReadFunction.InputRegister,
                                    ModbusWriteFunction.None,
                                    ModbusDotNetByteOrder.CdBaAfNe,
                                    new[]
                                    {
                                        defineModbusDevice.Factory.CreateByteAddressMapping((ushort)(4361 + indexReg), HighLow.High),
                                        defineModbusDevice.Factory.CreateByteAddressMapping((ushort)(4361 + indexReg), HighLow.Low),
                                        defineModbusDevice.Factory.CreateByteAddressMapping((ushort)(4360 + indexReg), HighLow.High),
                                        defineModbusDevice.Factory.CreateByteAddressMapping((ushort)(4360 + indexReg), HighLow.Low),
                                    },
                                    new IValueRefreshTime[] { },  //array
                                    250,
                                    createChannelGroups ? 0.001 : 1,
                                    createChannelGroups ? "" : "Gborrow Status"
                                    ));
                channelValueConfigIdentifiers.Add(tempValueIdentifier);
                // This identifier is also named in the target's refresh list below, in both of its
                // forms.
                allValueConfigIdentifiers.Add(tempValueIdentifier);

                {
                    // The status and override values use short literal prefixes instead of
                    // constants, giving identifiers such as stts1 and stovride1, and they join
                    // only the channel group.
                    var channelGroupIdentifier_stts = "stts" + indx.ToString();
                    deviceConfig.ValueConfigs.AddValueConfig(
                        defineModbusDevice.Factory.CreateValueConfig(
                                        channelGroupIdentifier_stts,
                                        "DMX Port status",
                                        "",
                                        ModbusValueType.Integer,
                                        ModbusReadFunction.InputRegister,
                                        ModbusWriteFunction.None,
                                        ModbusDotNetByteOrder.CdBaAfNe,
                                        new[]
                                        {
                                            defineModbusDevice.Factory.CreateByteAddressMapping((ushort)(4363 + indexReg), HighLow.High),
                                            defineModbusDevice.Factory.CreateByteAddressMapping((ushort)(4363 + indexReg), HighLow.Low),
                                            defineModbusDevice.Factory.CreateByteAddressMapping((ushort)(4362 + indexReg), HighLow.High),
                                            defineModbusDevice.Factory.CreateByteAddressMapping((ushort)(4362 + indexReg), HighLow.Low),
                                        },
                                        new IValueRefreshTime[] { },  //array
                                        250,
                                        createChannelGroups ? 0.001 : 1,
                                        createChannelGroups ? "" : "DMX Port status"
                                        ));
                    channelValueConfigIdentifiers.Add(channelGroupIdentifier_stts);

                    var channelGroupIdentifier_stovride = "stovride" + indx.ToString();
                    deviceConfig.ValueConfigs.AddValueConfig(
                        defineModbusDevice.Factory.CreateValueConfig(
                                        channelGroupIdentifier_stovride,
                                        "Channel ?? State Override",
                                        "",
                                        ModbusValueType.Integer,
                                        ModbusReadFunction.InputRegister,
                                        ModbusWriteFunction.None,
                                        ModbusDotNetByteOrder.CdBaAfNe,
                                        new[]
                                        {
                                            defineModbusDevice.Factory.CreateByteAddressMapping((ushort)(4365 + indexReg), HighLow.High),
                                            defineModbusDevice.Factory.CreateByteAddressMapping((ushort)(4365 + indexReg), HighLow.Low),
                                            defineModbusDevice.Factory.CreateByteAddressMapping((ushort)(4364 + indexReg), HighLow.High),
                                            defineModbusDevice.Factory.CreateByteAddressMapping((ushort)(4364 + indexReg), HighLow.Low),
                                        },
                                        new IValueRefreshTime[] { },  //array
                                        250,
                                        createChannelGroups ? 0.001 : 1,
                                        createChannelGroups ? "" : "Channel ?? State Override"
                                        ));
                    channelValueConfigIdentifiers.Add(channelGroupIdentifier_stovride);
                }

                // Pairs 4366/4367 and 4368/4369 plus indexReg carry the unit status values; both
                // join only the channel group.
                tempValueIdentifier = _valueId_GreenGridUnitStatus_ + indx.ToString();
                deviceConfig.ValueConfigs.AddValueConfig(
                    defineModbusDevice.Factory.CreateValueConfig(
                                    tempValueIdentifier,
                                    "Green Grid Unit Status",
                                    "",
                                    ModbusValueType.Integer,
                                    ModbusReadFunction.InputRegister,
                                    ModbusWriteFunction.None,
                                    ModbusDotNetByteOrder.CdBaAfNe,
                                    new[]
                                    {
                                        defineModbusDevice.Factory.CreateByteAddressMapping((ushort)(4367 + indexReg), HighLow.High),
                                        defineModbusDevice.Factory.CreateByteAddressMapping((ushort)(4367 + indexReg), HighLow.Low),
                                        defineModbusDevice.Factory.CreateByteAddressMapping((ushort)(4366 + indexReg), HighLow.High),
                                        defineModbusDevice.Factory.CreateByteAddressMapping((ushort)(4366 + indexReg), HighLow.Low),
                                    },
                                    new IValueRefreshTime[] { },  //array
                                    250,
                                    createChannelGroups ? 0.001 : 1,
                                    createChannelGroups ? "" : "Green Grid Unit Status"
                                    ));
                channelValueConfigIdentifiers.Add(tempValueIdentifier);

                tempValueIdentifier = _valueId_GreenGridUnitStatus_sel + indx.ToString();
                deviceConfig.ValueConfigs.AddValueConfig(
                    defineModbusDevice.Factory.CreateValueConfig(
                                    tempValueIdentifier,
                                    "Green Grid Unit Status sel",
                                    "",
                                    ModbusValueType.Integer,
                                    ModbusReadFunction.InputRegister,
                                    ModbusWriteFunction.None,
                                    ModbusDotNetByteOrder.CdBaAfNe,
                                    new[]
                                    {
                                        defineModbusDevice.Factory.CreateByteAddressMapping((ushort)(4369 + indexReg), HighLow.High),
                                        defineModbusDevice.Factory.CreateByteAddressMapping((ushort)(4369 + indexReg), HighLow.Low),
                                        defineModbusDevice.Factory.CreateByteAddressMapping((ushort)(4368 + indexReg), HighLow.High),
                                        defineModbusDevice.Factory.CreateByteAddressMapping((ushort)(4368 + indexReg), HighLow.Low),
                                    },
                                    new IValueRefreshTime[] { },  //array
                                    250,
                                    1,
                                    ""
                                    ));
                channelValueConfigIdentifiers.Add(tempValueIdentifier);

                // With settingsRegisters a channel gains a tenth read pair at 4370/4371 plus
                // indexReg, and the target's refresh list below names it only in that case.
                if (settingsRegisters)
                {
                    tempValueIdentifier = _valueId_FittingResponseMode_Register_ + indx.ToString();
                    deviceConfig.ValueConfigs.AddValueConfig(
                    defineModbusDevice.Factory.CreateValueConfig(
                                    tempValueIdentifier,
                                    "Gcommand FittingResponseMode Register",
                                    "",
                                    ModbusValueType.Integer,
                                    ModbusReadFunction.InputRegister,
                                    ModbusWriteFunction.None,
                                    ModbusDotNetByteOrder.CdBaAfNe,
                                    new[]
                                    {
                                        defineModbusDevice.Factory.CreateByteAddressMapping((ushort)(4371 + indexReg), HighLow.High),
                                        defineModbusDevice.Factory.CreateByteAddressMapping((ushort)(4371 + indexReg), HighLow.Low),
                                        defineModbusDevice.Factory.CreateByteAddressMapping((ushort)(4370 + indexReg), HighLow.High),
                                        defineModbusDevice.Factory.CreateByteAddressMapping((ushort)(4370 + indexReg), HighLow.Low),
                                    },
                                    new IValueRefreshTime[] { },  //array
                                    250,
                                    1,
                                    ""
                                    ));
                    channelValueConfigIdentifiers.Add(tempValueIdentifier);
                    allValueConfigIdentifiers.Add(tempValueIdentifier);
                }

                // The channel target is the only writable value here: an unsigned short in one
                // holding register at 8193 plus the zero-based channel index, given as two byte
                // mappings with no read function. It passes 400 where the read values pass 250,
                // and its refresh list names other values of the same channel with 5000 each,
                // including the fitting response mode only when settingsRegisters created it.
                tempValueIdentifier = _valueId_ChannelTarget + indx.ToString();
                deviceConfig.ValueConfigs.AddValueConfig(
                defineModbusDevice.Factory.CreateValueConfig(
                                tempValueIdentifier,
                                "Channel Target",
                                "",
                                ModbusValueType.UnsignedShort,
                                ModbusReadFunction.None,
                                ModbusWriteFunction.HoldingRegister,
                                ModbusDotNetByteOrder.CdBaAfNe,
                                new[]
                                {
                                        defineModbusDevice.Factory.CreateByteAddressMapping((ushort)(8193 + indexRead), HighLow.High),
                                        defineModbusDevice.Factory.CreateByteAddressMapping((ushort)(8193 + indexRead), HighLow.Low),
                                },
                                (settingsRegisters) ?
                                    new[]
                                    {
                                        defineModbusDevice.Factory.CreateValueRefreshTime(_valueId_FittingResponseMode_Register_  + indx.ToString(), 5000),
                                        defineModbusDevice.Factory.CreateValueRefreshTime(_valueId_ChannelLevelRequest_     + indx.ToString(), 5000),
                                        defineModbusDevice.Factory.CreateValueRefreshTime(_valueId_ChannelZeroToLevelTranstionTime_  + indx.ToString(), 5000)
                                    }
                                    :
                                    new[]
                                    {
                                        defineModbusDevice.Factory.CreateValueRefreshTime(_valueId_ChannelZeroToLevelTranstionTime_  + indx.ToString(), 5000)
                                    },
                                400,
                                1,
                                ""
                                ));
                // The target is placed in both the channel group and the AccessGroup.
                channelValueConfigIdentifiers.Add(tempValueIdentifier);

                allValueConfigIdentifiers.Add(tempValueIdentifier);

                // Group names are Channel# plus the channel number; with settingsRegisters a group
                // holds eleven identifiers, without it ten.
                IValueConfigGroup valueConfigGroup = defineModbusDevice.Factory.CreateValueConfigGroup("Channel#" + indx.ToString(), channelValueConfigIdentifiers.ToArray());
                deviceConfig.ValueConfigs.Groups.AddGroup(valueConfigGroup);
            }

            // AccessGroup size with settingsRegisters: three device-wide values plus three per
            // channel give 15 for 4 channels, and four plus 24 give 28 for 8 channels.
            var valueConfigGrp = defineModbusDevice.Factory.CreateValueConfigGroup("AccessGroup", allValueConfigIdentifiers.ToArray());
            deviceConfig.ValueConfigs.Groups.AddGroup(valueConfigGrp);

            // Set as the default group before the configuration is handed to the manager.
            deviceConfig.ValueConfigs.Groups.DefaultGroupIdentifier = valueConfigGrp.Identifier;
            // The configuration is registered only after all of its values and groups are in
            // place.
            defineModbusDevice.DeviceConfigs.AddDeviceConfig(deviceConfig);

        }
        #region ModbusConfigSetup

        /// <summary>
        /// Registers the two configurations this manager offers, with 4 and 8 channels, both with
        /// settings registers and channel groups enabled. Their IDs are parsed from GuidStr
        /// constants, and Guid.Parse throws FormatException on a malformed string, which would fail
        /// the constructor.
        /// </summary>
        private void ModbusConfigSetup()
        {
            CreateModbusConfig(_modbusManager,
                Guid.Parse(GuidStr.GUIDString_ModbusDevice_Id501),
                $"SPX 44210",
                numChannels: 4,
                settingsRegisters: true,
                createChannelGroups: true
                );
            // The 8-channel configuration differs from the 4-channel one only in its ID, display
            // name and channel count, and through that count it also gets the fourth device-wide
            // value.
            CreateModbusConfig(_modbusManager,
                Guid.Parse(GuidStr.GUIDString_ModbusDevice_Id502),
                $"SPX 44220",
                numChannels: 8,
                settingsRegisters: true,
                createChannelGroups: true
                );
                
            }

        #endregion


        /// <summary>
        /// Identifiers of the device-wide status values; CreateModbusConfig uses them unchanged and
        /// adds each to the AccessGroup.
        /// </summary>
        const string _valueId_DmxPortStatus = "PARAMETER_enumReadModbus6mShowVariablesValueSlot_status_Slot_2_Address_KDC_Protocol";
        const string _valueId_GborrowerStatus = "PARAMETER_enumReadModbus6mShowVariablesValueSlot_status_Slot_3_Address_KDC_Protocol";
        const string _valueId_EthernetStatus = "PARAMETER_enumReadModbus6mShowVariablesValueSlot_status_Slot_4_Address_KDC_Protocol";
        const string _valueId_DmxPortStatus_Additional = "PARAMETER_enumReadModbus6mShowVariablesValueSlot_status_Slot_5_Address_KDC_Protocol";

        /// <summary>
        /// Prefixes of the per-channel read values; CreateModbusConfig appends the channel number,
        /// so channel 2's level request is this string followed by 2.
        /// </summary>
        const string _valueId_ChannelLevelRequest_ = "PARAMETER_enumReadModbus6mShowVariablesValueSlot_status_Unit_2_slot_1_KDC_Protocol";
        const string _valueId_ChannelLevelOutput_ = "PARAMETER_enumReadModbus6mShowVariablesValueSlot_status_Unit_2_slot_2_KDC_Protocol";
        const string _valueId_ChannelRawTimerRemainder_ = "PARAMETER_enumReadModbus6mShowVariablesValueSlot_status_Unit_2_slot_3_KDC_Protocol";
        const string _valueId_ChannelLevelTimerRemainder_ = "PARAMETER_enumReadModbus6mShowVariablesValueSlot_status_Unit_2_slot_4_KDC_Protocol";
        /// <summary>
        /// Besides being a read value, this prefix is named in every channel target's refresh list.
        /// </summary>
        const string _valueId_ChannelZeroToLevelTranstionTime_ = "PARAMETER_enumReadModbus6mShowVariablesValueSlot_status_Unit_2_slot_5_11_KDC_Protocol";

        const string _valueId_GreenGridUnitStatus_ = "PARAMETER_enumReadModbus6mShowVariablesValueSlot_status_Unit_2_slot_6_KDC_Protocol";
        const string _valueId_GreenGridUnitStatus_sel = "PARAMETER_enumReadModbus6mShowVariablesValueSlot_status_Unit_2_slot_7_KDC_Protocol";

        /// <summary>
        /// Prefix of the fitting response mode value, created only when settingsRegisters is true
        /// and then also listed in the target's refresh list.
        /// </summary>
        const string _valueId_FittingResponseMode_Register_ = "PARAMETER_enumReadModbus6mWriteableShowVariablesValueSlot_gcommand_Unit_2_slot_0_KDC_Protocol";

        /// <summary>
        /// Prefix of the per-channel target, the only value in these configurations with a write
        /// function.
        /// </summary>
        const string _valueId_ChannelTarget = "PARAMETER_enumWriteModbus6mShowVariablesValueSlot_gcommandChannel_Unit_2_slot_1_KDC_Protocol";

    }
}
