using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Torverex.Base.Data;
using Torverex.Devices.Contracts.Internal.Configuration;
using Torverex.Devices.Contracts.Internal.Configuration.Accessors;
using Torverex.Devices.Contracts.Internal.Configuration.Enums;
using Torverex.Devices.Contracts.Internal.Configuration.Types;
using Torverex.Fundamentals;
using Torverex.Scripting.Compatibility;

namespace Torverex.Devices.Configuration
{
    /// <summary>
    /// The devices and busses of the show, and the registered device and bus types they are made
    /// from. The end of the last EndUpdate of a BeginUpdate is announced (UpdateEnded).
    /// </summary>
    public class SystemModel : ISystemModel, IEditableModel
    {
        private readonly List<ISystemDevice> devices = new List<ISystemDevice>();
        private readonly List<IBus> busses = new List<IBus>();
        private readonly List<IBusType> busTypes = new List<IBusType>();
        private readonly List<ISystemDeviceType> deviceTypes = new List<ISystemDeviceType>();
        private readonly Dictionary<ISystemDeviceType, bool> fixtureDeviceTypes = new Dictionary<ISystemDeviceType, bool>();
        private readonly Dictionary<object, UniqueNameComponent> uniqueNameComponents = new Dictionary<object, UniqueNameComponent>();
        private int updateDepth;
        private bool isDirty;
        private long lastChange;

        public SystemModel()
        {
            Devices = new ReadOnlyCollection<ISystemDevice>(devices);
            Busses = new ReadOnlyCollection<IBus>(busses);
            BusTypes = new ReadOnlyCollection<IBusType>(busTypes);
        }

        public event EventHandler IsDirtyChanged;

        public event EventHandler<AttributeEventArgs> AttributeChanging;

        public event EventHandler<AttributeEventArgs> AttributeChanged;

        public event EventHandler<BusRoleEventArgs> DeviceConnected;

        public event EventHandler<BusRoleEventArgs> DeviceDisconnected;

        public event EventHandler<SystemDeviceEventArgs> DevicesCreated;

        public event EventHandler<SystemDeviceEventArgs> DeviceDeleted;

        public event EventHandler<BusEventArgs> BusCreated;

        public event EventHandler<BusEventArgs> BusDeleted;

        public event EventHandler Cleared;

        public event EventHandler<Torverex.Contracts.Internal.Common.ValueEventArgs<UpdateCallerType>> UpdateEnded;

        public bool DeviceListChangedDuringSilentUpdate { get; private set; }

        public bool IsDirty
        {
            get => isDirty;
            set
            {
                if (value)
                    LastChange = HighResolutionCounter.Microseconds;

                if (isDirty == value)
                    return;

                isDirty = value;
                IsDirtyChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public long LastChange
        {
            get => lastChange;
            set
            {
                lastChange = value;
                EditableModelCommon.LastChange = Math.Max(EditableModelCommon.LastChange, value);
            }
        }

        public bool ModifiedDuringLoad { get; set; }

        public bool BussesLocked { get; set; }

        public bool ContainsCustomFixtures => fixtureDeviceTypes.Values.Any(isCustom => isCustom);

        public ReadOnlyCollection<ISystemDevice> Devices { get; }

        public ReadOnlyCollection<IBus> Busses { get; }

        public ReadOnlyCollection<IBusType> BusTypes { get; }

        /// <summary>
        /// Controllers are reached directly: over Ethernet (ENet), as a Sympl, on USB (LCE) or by
        /// mDNS (SymplTrace), or they master an eBUS, SymplTrace sensor or RS485 line.
        /// </summary>
        public ReadOnlyCollection<ISystemDeviceType> ControllerDeviceTypes => DeviceTypesWith(
            Interfaces.Protocols.ENet.Topology.EthernetBusInterface.Type, Interfaces.Protocols.ENet.Topology.SymplBusInterface.Type,
            Interfaces.Protocols.TiUsb.Topology.TiUsbBusInterface.Type, Interfaces.Protocols.MDns.Topology.MDnsDiscoverableBusInterface.Type,
            Interfaces.EBus.Topology.EBusMasterBusInterface.Type, Interfaces.SymplTrace.Topology.SymplTraceSensorBus.MasterBusInterfaceType,
            Interfaces.Serial.Topology.SerialRs485MasterBusInterface.Type);

        /// <summary>
        /// Endpoints sit on a controller's eBUS, SymplTrace sensor or RS485 line.
        /// </summary>
        public ReadOnlyCollection<ISystemDeviceType> EndpointDeviceTypes => DeviceTypesWith(
            Interfaces.EBus.Topology.EBusEndpointBusInterface.Type, Interfaces.SymplTrace.Topology.SymplTraceSensorBus.SlaveBusInterfaceType,
            Interfaces.Serial.Topology.SerialRs485EndpointBusInterface.Type);

        public ReadOnlyCollection<ISystemDeviceType> FixtureDeviceTypes => fixtureDeviceTypes.Keys.ToList().AsReadOnly();

        private ReadOnlyCollection<ISystemDeviceType> DeviceTypesWith(params IBusInterfaceType[] interfaceTypes)
            => deviceTypes.Where(t => !fixtureDeviceTypes.ContainsKey(t) && t.BusInterfaces.Any(b => interfaceTypes.Any(i => i.Equals(b.Type)))).ToList().AsReadOnly();

        public void RegisterDeviceType(ISystemDeviceType deviceType)
        {
            if (!deviceTypes.Contains(deviceType))
                deviceTypes.Add(deviceType);
        }

        /// <summary>
        /// Registers a device type of the fixture library; <paramref name="isCustom"/> tells that
        /// it comes from a library other than the installed one.
        /// </summary>
        public void RegisterFixtureDeviceType(ISystemDeviceType deviceType, bool isCustom)
        {
            RegisterDeviceType(deviceType);
            fixtureDeviceTypes[deviceType] = isCustom;
        }

        public void RegisterBusType(IBusType busType)
        {
            if (!busTypes.Contains(busType))
                busTypes.Add(busType);
        }

        public void UnregisterAllFixtureDeviceTypes()
        {
            foreach (var deviceType in fixtureDeviceTypes.Keys)
                deviceTypes.Remove(deviceType);

            fixtureDeviceTypes.Clear();
        }

        public ISystemDevice GetDevice(Guid deviceId)
        {
            return devices.FirstOrDefault(device => device.ID == deviceId);
        }

        public IBus GetBus(Guid busId)
        {
            return busses.FirstOrDefault(bus => bus != null && bus.ID == busId);
        }

        public ISystemDeviceType FindDeviceType(string manufacturer, string typeName)
        {
            return deviceTypes.FirstOrDefault(deviceType => deviceType.Manufacturer == manufacturer && deviceType.Name == typeName);
        }

        /// <summary>
        /// Finds a fixture device type by the fixture's name (kept as manufacturer of the type) and
        /// its model name.
        /// </summary>
        public ISystemDeviceType FindFixtureDeviceType(string fixtureName, string modelName)
        {
            return fixtureDeviceTypes.Keys.FirstOrDefault(deviceType => deviceType.Manufacturer == fixtureName && deviceType.Name == modelName);
        }

        public ISystemDevice Create(ISystemDeviceType deviceType, Guid deviceId)
        {
            return Create(deviceType, new[] { deviceId })[0];
        }

        public ISystemDevice[] Create(ISystemDeviceType deviceType, Guid[] deviceIds)
        {
            var created = deviceIds.Select(deviceId => (ISystemDevice)new SystemDevice(this, deviceType, deviceId)).ToArray();
            devices.AddRange(created);
            IsDirty = true;

            // Devices made in an update (a show being read) are told of at once, one call at a
            // time, before their settings and connections are read: the observers take a batch
            // as devices of one type and new ones, and connections as made between known devices.
            if (updateDepth > 0)
                DeviceListChangedDuringSilentUpdate = true;
            DevicesCreated?.Invoke(this, new SystemDeviceEventArgs(created));

            return created;
        }

        /// <summary>
        /// Creates a bus; a negative <paramref name="index"/> appends it to the busses.
        /// </summary>
        public IBus Create(IBusType busType, Guid busId, int index, string name)
        {
            var bus = new Bus(this, busType, busId, name);
            if (index < 0 || index > busses.Count)
                busses.Add(bus);
            else
                busses.Insert(index, bus);

            IsDirty = true;
            BusCreated?.Invoke(this, new BusEventArgs(bus));
            return bus;
        }

        public void Delete(params ISystemDevice[] devicesToDelete)
        {
            var deleted = devicesToDelete.Where(device => devices.Remove(device)).ToArray();
            if (deleted.Length == 0)
                return;

            foreach (var device in deleted)
                FindUniqueNameComponent(device.Type)?.ReleaseName(device.Name);

            IsDirty = true;
            if (updateDepth > 0)
                DeviceListChangedDuringSilentUpdate = true;
            DeviceDeleted?.Invoke(this, new SystemDeviceEventArgs(deleted));
        }

        /// <summary>
        /// Removes a bus; the interfaces connected to it are disconnected first.
        /// </summary>
        public void Delete(IBus bus)
        {
            if (bus == null || !busses.Contains(bus))
                return;

            foreach (var busInterface in bus.Roles.SelectMany(role => role.Devices).ToArray())
                busInterface.BusConnection = null;
            busses.Remove(bus);
            FindUniqueNameComponent(bus.Type)?.ReleaseName(bus.Name);
            IsDirty = true;
            BusDeleted?.Invoke(this, new BusEventArgs(bus));
        }

        public void BeginUpdate()
        {
            BeginUpdate(UpdateCallerType.System);
        }

        public void BeginUpdate(UpdateCallerType caller)
        {
            if (updateDepth++ == 0)
                DeviceListChangedDuringSilentUpdate = false;
        }

        public void EndUpdate()
        {
            EndUpdate(UpdateCallerType.System);
        }

        public void EndUpdate(UpdateCallerType caller)
        {
            if (updateDepth == 0 || --updateDepth > 0)
                return;

            UpdateEnded?.Invoke(this, new Torverex.Contracts.Internal.Common.ValueEventArgs<UpdateCallerType>(caller));
        }

        public IUniqueNameComponent FindUniqueNameComponent(ISystemDeviceType deviceType)
        {
            return GetUniqueNameComponent(deviceType);
        }

        public IUniqueNameComponent FindUniqueNameComponent(IBusType busType)
        {
            return GetUniqueNameComponent(busType);
        }

        public void Reset()
        {
            Clear();
            IsDirty = false;
        }

        /// <summary>
        /// Removes all devices and busses; the registered types stay.
        /// </summary>
        public void Clear()
        {
            devices.Clear();
            busses.Clear();
            BussesLocked = false;
            foreach (var uniqueNameComponent in uniqueNameComponents.Values)
                uniqueNameComponent.Clear();

            Cleared?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Called by an attribute of the model's elements before it takes a new value.
        /// </summary>
        internal void OnAttributeChanging(IAttributeAccessorBase attribute)
        {
            AttributeChanging?.Invoke(this, new AttributeEventArgs(attribute));
        }

        /// <summary>
        /// Called by the elements of the model when one of their attributes changed.
        /// </summary>
        internal void OnAttributeChanged(IAttributeAccessorBase attribute)
        {
            IsDirty = true;
            AttributeChanged?.Invoke(this, new AttributeEventArgs(attribute));
        }

        /// <summary>
        /// Called when a device interface was connected to or disconnected from a bus role.
        /// </summary>
        internal void OnConnectionChanged(IBusRole busRole, IBusInterface busInterface, bool connected)
        {
            IsDirty = true;
            (connected ? DeviceConnected : DeviceDisconnected)?.Invoke(this, new BusRoleEventArgs(busRole, busInterface));
        }

        private UniqueNameComponent GetUniqueNameComponent(object type)
        {
            if (type == null)
                return null;

            if (!uniqueNameComponents.TryGetValue(type, out var uniqueNameComponent))
                uniqueNameComponents[type] = uniqueNameComponent = new UniqueNameComponent();

            return uniqueNameComponent;
        }
    }
}
