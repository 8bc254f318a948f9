using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;
using Torverex.Base.Utils;
using Torverex.Devices.Configuration;
using SympholightCore.Workflow.Engine;
using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.Descriptors;
using Torverex.Devices.DeviceManagement;
using Torverex.Devices.Interfaces;
using Torverex.Contracts.Internal.EventArgs;
using Torverex.Devices.Contracts.Internal.DeviceManagement;
using Torverex.Devices.Contracts.Internal.Configuration.Attributes;

// ReSharper disable PossibleNullReferenceException

namespace SympholightCore.Workflow.Blocks.Devices.Common
{
    /// <summary>
    /// Provides and manages runtime data ports that are of type IDevice.
    /// </summary>
    abstract class DeviceRuntimeDataBlock : RuntimeBlock

    {
        #region Fields

        /// <summary>
        /// The desing time port for target connection.
        /// </summary>
        private readonly RuntimeDataPort<bool> p_targetConnected;
        /// <summary>
        /// The currently observed device.
        /// </summary>
        private ManagedDevice _observedDevice;
        /// <summary>
        /// The manager for desing time devices.
        /// </summary>
        private readonly DevicesManager _devicesManager;
        #endregion

        /// <summary>
        /// Initializes this instance.
        /// </summary>
        /// <param name="owner">The owner.</param>
        /// <param name="designTimeBlockType">Type of the design time block.</param>
        /// <param name="devicesManager">The devices manager.</param>
        /// <param name="id">The unique identifier.</param>
        /// <param name="initialOrder">The initial order.</param>
        /// <param name="scheduleMode">The schedule mode.</param>
        /// <param name="blockScheduleOrderId">The block schedule order identifier.</param>
        /// <param name="targetDeviceId">The target device identifier.</param>
        protected DeviceRuntimeDataBlock(RuntimeWorkflowModel owner, INotifyInitialized initializeCallback, IBlockType designTimeBlockType,
            DevicesManager devicesManager, Guid id, object initialOrder, WorkflowScheduleModes scheduleMode,
            Guid blockScheduleOrderId, Guid targetDeviceId) :
            base(owner, initializeCallback, designTimeBlockType, id, initialOrder, scheduleMode, blockScheduleOrderId, targetDeviceId.ToString())
        {
            // A missing device manager is reported as ArgumentException carrying a localized
            // message.
            if (devicesManager == null)
                throw new ArgumentException(Locale.WORKFLOW_NULL_DEVICES_MANAGER);
            _devicesManager = devicesManager;
            p_targetConnected = GetPort<bool, bool>(DataPortOnline.HasTargetConnection);

            //Check all interfaces and try to find a device with the given ID
            var interfaces = devicesManager.GetInterfaces();
            // Interfaces are searched before endpoint devices, so an ID found in both resolves to
            // the interface.
            _observedDevice = GetObservedDevice(targetDeviceId,
                new List<IManagedDevice>(interfaces));

            //check all endpoints and try to find a device with the given ID
            if (_observedDevice == null)
            {
                var endpoints = devicesManager.GetEndpointDevices();
                _observedDevice = GetObservedDevice(targetDeviceId, endpoints);
            }
            if (_observedDevice != null)
            {
                _observedDevice.LiveDeviceChanged += LiveDeviceChanged;
                _observedDevice.IsOnlineChanged += OnLiveDeviceStateChanged;
                _observedDevice.IsAvailableChanged += OnLiveDeviceStateChanged;
            }
            // The block counts as online only when the device exists, is online and is available.
            SetDeviceOnlineState((_observedDevice != null) && _observedDevice.IsOnline && _observedDevice.IsAvailable);
            // These handlers attach to the devices manager property, which returns the field set a
            // few lines above.
            DevicesManager.InterfacesChanged += DevicesManager_DevicesChanged;
            DevicesManager.EndpointDevicesChanged += DevicesManager_DevicesChanged;
        }
        /// <summary>
        /// Called when [destroy].
        /// </summary>
        protected override void OnDestroy()
        {
            base.OnDestroy();
            DevicesManager.InterfacesChanged -= DevicesManager_DevicesChanged;
            DevicesManager.EndpointDevicesChanged -= DevicesManager_DevicesChanged;
            if (_observedDevice != null)
            {
                _observedDevice.LiveDeviceChanged -= LiveDeviceChanged;
                _observedDevice.IsOnlineChanged -= OnLiveDeviceStateChanged;
                _observedDevice.IsAvailableChanged -= OnLiveDeviceStateChanged;
            }
        }

        #region databinding-support
        /// <summary>
        /// Called when [target identifier changed].
        /// </summary>
        /// <param name="newTargetId">The new target identifier.</param>
        /// <param name="oldTargetId">The old target identifier.</param>
        protected override void OnTargetIdChanged(string newTargetId, string oldTargetId)
        {
            base.OnTargetIdChanged(newTargetId, oldTargetId);
            if (!string.IsNullOrEmpty(newTargetId))
            {
                //We use the newly given guid to locate the device we have to connect to.
                var interfaces = DevicesManager.GetInterfaces();
                // A target ID that is not a valid GUID text makes the Guid constructor throw here.
                var id = new Guid(newTargetId);
                ObservedDevice = GetObservedDevice(id, new List<IManagedDevice>(interfaces));
                //The block didn't find a device in the actual interfaces 
                //the endpoints have to be checked.
                if (ObservedDevice == null)
                {
                    var endpoints = DevicesManager.GetEndpointDevices();
                    ObservedDevice = GetObservedDevice(id, endpoints);
                }
            }
            else
                ObservedDevice = null;
        }
        /// <summary>
        /// Gets the observed device.
        /// </summary>
        /// <value>
        /// The observed device.
        /// </value>
        /// 
        public ManagedDevice ObservedDevice
        {
            get { return _observedDevice; }
            private set
            {
                // The old live device is saved before switching so that subscribers hear about a
                // change of live device only when the instance really differs.
                var oldObservedDevice = _observedDevice;
                var oldLiveDevice = _observedDevice?.LiveDevice;

                // Handlers move from the old device to the new one so that only the current device
                // updates the online state.
                if (_observedDevice != null)
                {
                    _observedDevice.LiveDeviceChanged -= LiveDeviceChanged;
                    _observedDevice.IsOnlineChanged -= OnLiveDeviceStateChanged;
                    _observedDevice.IsAvailableChanged -= OnLiveDeviceStateChanged;
                }

                _observedDevice = value;

                if (_observedDevice != null)
                {
                    _observedDevice.LiveDeviceChanged += LiveDeviceChanged;
                    _observedDevice.IsOnlineChanged += OnLiveDeviceStateChanged;
                    _observedDevice.IsAvailableChanged += OnLiveDeviceStateChanged;
                }

                OnObservedDeviceChanged(oldObservedDevice, _observedDevice);
                var newLiveDevice = _observedDevice?.LiveDevice;
                // The interface hook runs only when the live device instance differs, so selecting
                // a device with the same live device does not rebuild the subscriptions.
                if (!ReferenceEquals(oldLiveDevice, newLiveDevice)) FunctionalInterface_Changed(oldLiveDevice,
                    newLiveDevice);
                SetDeviceOnlineState((_observedDevice != null) && _observedDevice.IsOnline && _observedDevice.IsAvailable);
            }
        }
        /// <summary>
        /// Called when [observed device changed].
        /// </summary>
        /// <param name="oldObservedDevice">The old observed device.</param>
        /// <param name="newObservedDevice">The new observed device.</param>
        protected virtual void OnObservedDeviceChanged(ManagedDevice oldObservedDevice,
            ManagedDevice newObservedDevice)
        {
        }
        /// <summary>
        /// Gets the devices manager.
        /// </summary>
        /// <value>
        /// The devices manager.
        /// </value>
        protected DevicesManager DevicesManager
        {
            get { return _devicesManager; }
        }
        /// <summary>
        /// Gets the observed device.
        /// </summary>
        /// <param name="deviceId">The device id.</param>
        /// <param name="searchList">The search list.</param>
        private static ManagedDevice GetObservedDevice(Guid deviceId, IList<IManagedDevice> searchList)
        {
            ManagedDevice droDevice = null;
            for (var i = 0; i < searchList.Count; i++)
            {
                // The cast assumes every entry is a ManagedDevice; entries without a system device
                // are skipped.
                var device = (ManagedDevice) searchList[i];
                if ((device.SystemDevice != null) && (((IAttributedElement) device.SystemDevice).ID == deviceId))
                {
                    droDevice = device;
                    break;
                }
            }
            return droDevice;
        }
        /// <summary>
        /// Handles the InterfacesChanged and EndpointDevicesChanged events of the devices manager.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="args">The <see cref="ListChangedEventArgs{IManagedDevice}"/> instance containing the event data.</param>
        private void DevicesManager_DevicesChanged(object sender, ListChangedEventArgs<IManagedDevice> args)
        {
            // Only additions matter: a device that shows up later with the target ID becomes the
            // observed device, and removals are handled elsewhere.
            if (args.Action != ListAction.Add) return;
            for (int i = 0; i < args.NewItems.Count; i++)
            {
                // Elements not marked as shown are ignored even when their ID matches the target.
                if (!args.NewItems[i].IsShowElement ||
                    !((IAttributedElement) args.NewItems[i].SystemDevice).ID.ToString().Equals(TargetId)) continue;
                ObservedDevice = (ManagedDevice) args.NewItems[i];
                break;
            }
        }
        /// <summary>
        /// Sets the device availability state.
        /// </summary>
        /// <param name="deviceOnline">if set to <c>true</c> [device online].</param>
        private void SetDeviceOnlineState(bool deviceOnline)
        {
            // The port is written only on a real change, so repeated identical states send no
            // updates.
            if ((p_targetConnected != null) && p_targetConnected.CurrentValue != deviceOnline)
                p_targetConnected.SetValueFromOwner(this, deviceOnline);
        }
        /// <summary>
        /// Called when a port was connected.
        /// </summary>
        /// <param name="connection">The connection.</param>
        protected override void OnPortConnected(WorkflowConnection<RuntimePort> connection)
        {
            base.OnPortConnected(connection);
            if (!ReferenceEquals(connection.OutPort?.PortDescriptor, DataPortOnline.HasTargetConnection)) return;
            // A new connection from the online port gets the current value again, so the connected
            // block does not have to wait for the next change.
            p_targetConnected?.SetValueFromOwner(this, p_targetConnected.CurrentValue);
        }

        /// <summary>
        /// Lives the device changed.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="ValueChangedEventArgs{ILiveDevice}"/> instance containing the event data.</param>
        private void LiveDeviceChanged(object sender, Torverex.Contracts.Internal.EventArgs.ValueChangedEventArgs<ILiveDevice> e)
        {
            // The state is taken from the new live device itself, because the observed device's
            // flags may not have updated yet.
            SetDeviceOnlineState((e.NewValue != null) && e.NewValue.IsOnline && e.NewValue.IsAvailable);
            FunctionalInterface_Changed(e.OldValue, e.NewValue);
        }

        /// <summary>
        /// Called when the live device of the observed device changes.
        /// </summary>
        /// <param name="oldLiveDevice">The old live device.</param>
        /// <param name="newLiveDevice">The new live device.</param>
        protected virtual void FunctionalInterface_Changed(ILiveDevice oldLiveDevice,
            ILiveDevice newLiveDevice)
        { }
        /// <summary>
        /// Called when the online state of the live device changes.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void OnLiveDeviceStateChanged(object sender, EventArgs e)
        {
            SetDeviceOnlineState((_observedDevice != null) && _observedDevice.IsOnline && _observedDevice.IsAvailable);
        }
        /// <summary>
        /// Initializes the block.
        /// </summary>
        protected override void OnInitialized()
        {
            base.OnInitialized();
            // After initialization the current online state is sent again so connected blocks
            // start with a defined value.
            p_targetConnected?.SetValueFromOwner(this, p_targetConnected.CurrentValue);
        }
        #endregion
    }
}
