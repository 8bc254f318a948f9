using System;
using Torverex.Contracts.Internal.Common;
using Torverex.Devices.Contracts.Internal.Configuration;
using Torverex.Devices.Contracts.Internal.Configuration.Accessors;
using Torverex.Devices.Contracts.Internal.Configuration.Enums;

namespace Torverex.Devices.Configuration
{
    /// <summary>
    /// Base of the observers of the show's topology (the devices and busses of the system model).
    /// Between Activate and Deactivate it hands the model's changes to the overridable methods;
    /// activating loads the model as it stands (ModelLoaded), and the end of each outermost update
    /// of the model loads it again with the caller that ended the update.
    /// </summary>
    public abstract class ShowTopologyObserver
    {
        private bool isActive;

        protected ShowTopologyObserver(ISystemModel systemModel)
        {
            Model = systemModel ?? throw new ArgumentNullException(nameof(systemModel));
        }

        protected ISystemModel Model { get; }

        public bool IsActive => isActive;

        public void Activate()
        {
            if (isActive)
                return;

            isActive = true;
            Model.AttributeChanged += OnModelAttributeChanged;
            Model.DeviceConnected += OnModelDeviceConnected;
            Model.DeviceDisconnected += OnModelDeviceDisconnected;
            Model.DevicesCreated += OnModelDevicesCreated;
            Model.DeviceDeleted += OnModelDeviceDeleted;
            Model.Cleared += OnModelCleared;
            Model.UpdateEnded += OnModelUpdateEnded;
            OnActivated();
            LoadFromModel(UpdateCallerType.ModelLoaded);
        }

        public void Deactivate()
        {
            if (!isActive)
                return;

            isActive = false;
            Model.AttributeChanged -= OnModelAttributeChanged;
            Model.DeviceConnected -= OnModelDeviceConnected;
            Model.DeviceDisconnected -= OnModelDeviceDisconnected;
            Model.DevicesCreated -= OnModelDevicesCreated;
            Model.DeviceDeleted -= OnModelDeviceDeleted;
            Model.Cleared -= OnModelCleared;
            Model.UpdateEnded -= OnModelUpdateEnded;
            OnDeactivated();
        }

        /// <summary>
        /// Called on activation, before the model is loaded.
        /// </summary>
        protected virtual void OnActivated()
        {
        }

        protected virtual void OnDeactivated()
        {
        }

        protected virtual void LoadFromModel(UpdateCallerType callerType)
        {
        }

        protected virtual void Clear()
        {
        }

        protected virtual void OnDeviceConnected(IBusRole role, IBusInterface busInterface)
        {
        }

        protected virtual void OnDeviceDisconnected(IBusRole role, IBusInterface busInterface)
        {
        }

        protected virtual void OnBusCreated(IBus bus)
        {
        }

        protected virtual void OnBusDeleted(IBus bus)
        {
        }

        protected virtual void OnAttributeChanging(IAttributeAccessorBase attribute)
        {
        }

        protected virtual void OnAttributeChanged(IAttributeAccessorBase attribute)
        {
        }

        protected virtual void OnDevicesCreated(ISystemDevice[] devices)
        {
        }

        protected virtual void OnDevicesDeleted(ISystemDevice[] devices)
        {
        }

        private void OnModelAttributeChanged(object sender, AttributeEventArgs e) => OnAttributeChanged(e.Attribute);

        private void OnModelDeviceConnected(object sender, BusRoleEventArgs e) => OnDeviceConnected(e.BusRole, e.BusInterface);

        private void OnModelDeviceDisconnected(object sender, BusRoleEventArgs e) => OnDeviceDisconnected(e.BusRole, e.BusInterface);

        private void OnModelDevicesCreated(object sender, SystemDeviceEventArgs e) => OnDevicesCreated(ToArray(e));

        private void OnModelDeviceDeleted(object sender, SystemDeviceEventArgs e) => OnDevicesDeleted(ToArray(e));

        private void OnModelCleared(object sender, EventArgs e) => Clear();

        private void OnModelUpdateEnded(object sender, ValueEventArgs<UpdateCallerType> e) => LoadFromModel(e.Value);

        private static ISystemDevice[] ToArray(SystemDeviceEventArgs e)
        {
            var devices = new ISystemDevice[e.Devices.Count];
            for (var i = 0; i < devices.Length; i++)
                devices[i] = e.Devices[i];
            return devices;
        }
    }
}
