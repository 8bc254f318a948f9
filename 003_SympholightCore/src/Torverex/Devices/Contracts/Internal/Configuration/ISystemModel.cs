using System;
using System.Collections.ObjectModel;
using Torverex.Devices.Contracts.Internal.Configuration.Enums;
using Torverex.Devices.Contracts.Internal.Configuration.Types;

namespace Torverex.Devices.Contracts.Internal.Configuration
{
    /// <summary>
    /// The devices and busses of the show, and the device and bus types they are made from.
    /// </summary>
    public interface ISystemModel
    {
        event EventHandler IsDirtyChanged;

        /// <summary>
        /// Raised before an attribute takes a new value; the attribute still holds the old one.
        /// </summary>
        event EventHandler<AttributeEventArgs> AttributeChanging;

        event EventHandler<AttributeEventArgs> AttributeChanged;

        event EventHandler<BusRoleEventArgs> DeviceConnected;

        event EventHandler<BusRoleEventArgs> DeviceDisconnected;

        event EventHandler<SystemDeviceEventArgs> DevicesCreated;

        event EventHandler<SystemDeviceEventArgs> DeviceDeleted;

        event EventHandler<BusEventArgs> BusCreated;

        event EventHandler<BusEventArgs> BusDeleted;

        event EventHandler Cleared;

        /// <summary>
        /// Raised when the outermost update ends, with the caller that ended it.
        /// </summary>
        event EventHandler<Torverex.Contracts.Internal.Common.ValueEventArgs<UpdateCallerType>> UpdateEnded;

        /// <summary>
        /// Gets a value indicating whether devices were created or deleted during the last update.
        /// </summary>
        bool DeviceListChangedDuringSilentUpdate { get; }

        bool IsDirty { get; set; }

        bool BussesLocked { get; set; }

        /// <summary>
        /// Gets a value indicating whether fixture device types of a custom library are registered.
        /// </summary>
        bool ContainsCustomFixtures { get; }

        ReadOnlyCollection<ISystemDevice> Devices { get; }

        ReadOnlyCollection<IBus> Busses { get; }

        ReadOnlyCollection<IBusType> BusTypes { get; }

        /// <summary>
        /// The registered device types (no fixtures) that are controllers of the device tree.
        /// </summary>
        ReadOnlyCollection<ISystemDeviceType> ControllerDeviceTypes { get; }

        /// <summary>
        /// The registered device types (no fixtures) that attach to a controller's bus.
        /// </summary>
        ReadOnlyCollection<ISystemDeviceType> EndpointDeviceTypes { get; }

        /// <summary>
        /// The registered device types of the fixture library.
        /// </summary>
        ReadOnlyCollection<ISystemDeviceType> FixtureDeviceTypes { get; }

        ISystemDevice GetDevice(Guid deviceId);

        IBus GetBus(Guid busId);

        ISystemDeviceType FindDeviceType(string manufacturer, string typeName);

        ISystemDeviceType FindFixtureDeviceType(string fixtureName, string modelName);

        ISystemDevice Create(ISystemDeviceType deviceType, Guid deviceId);

        ISystemDevice[] Create(ISystemDeviceType deviceType, Guid[] deviceIds);

        IBus Create(IBusType busType, Guid busId, int index, string name);

        void Delete(params ISystemDevice[] devices);

        void Delete(IBus bus);

        void BeginUpdate();

        void BeginUpdate(UpdateCallerType caller);

        void EndUpdate();

        void EndUpdate(UpdateCallerType caller);

        IUniqueNameComponent FindUniqueNameComponent(ISystemDeviceType deviceType);

        IUniqueNameComponent FindUniqueNameComponent(IBusType busType);

        void UnregisterAllFixtureDeviceTypes();

        void Reset();
    }
}
