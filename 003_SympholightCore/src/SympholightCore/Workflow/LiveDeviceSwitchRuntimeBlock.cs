/*
 * Ties a workflow block to one managed device and keeps its boolean output port equal to whether
 * that device is online and available. The device is looked up by system device ID, first among
 * the manager's interfaces and then among its endpoint devices. Lookups happen at construction,
 * when the target ID changes, and when the manager reports an added device whose ID string equals
 * TargetId. The SourceDevice setter moves the device's live, online and availability subscriptions
 * to the new device and raises OnSourceDeviceChanged and OnLiveDeviceChanged for subclasses.
 * OnDestroy detaches the manager events and sets SourceDevice to null, which releases the device
 * subscriptions as well.
 */
using System;
using System.Collections.Generic;
using Torverex.Contracts.Internal.EventArgs;
using Torverex.Base.Utils;
using Torverex.Devices.Contracts.Internal.Configuration.Attributes;
using Torverex.Devices.Contracts.Internal.DeviceManagement;
using Torverex.Devices.Contracts.Internal.Interfaces;
using Torverex.Devices.Contracts.Internal.Interfaces.DigitalInput;
using Torverex.Devices.Contracts.Internal.Interfaces.Dmx;
using Torverex.Devices.Interfaces;
using SympholightCore.Workflow.Engine;
using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.Descriptors;

namespace SympholightCore.Workflow
{
    /// <summary>
    /// Live Device Switch.
    /// </summary>
    internal abstract class LiveDeviceSwitchRuntimeBlock : RuntimeBlock
    {
        #region Private Fields

        /// <summary>
        /// Output taken from the BooleanOutputPort descriptor; it carries the online-and-available
        /// state.
        /// </summary>
        private readonly RuntimeDataPort<bool> m_outputPort;

        /// <summary>
        /// Written directly by the constructor and through the SourceDevice setter everywhere else.
        /// </summary>
        private IManagedDevice m_sourceDevice;

        private readonly IDevicesManager m_devicesManager;

        private readonly object m_invokeLock = new object();

        #endregion Private Fields

        #region Public/Protected Constructors

        protected LiveDeviceSwitchRuntimeBlock(RuntimeWorkflowModel parent,
                                               INotifyInitialized lifecycle,
                                               IBlockType blockType,
                                               IDevicesManager devicesManager,
                                               Guid id,
                                               object tag,
                                               WorkflowScheduleModes scheduleModes,
                                               Guid executionOrderPosition,
                                               Guid originalExecutionOrderPosition)
            : base(parent, lifecycle, blockType, id, tag, scheduleModes, executionOrderPosition, originalExecutionOrderPosition.ToString())
        {
            if (devicesManager == null) throw new ArgumentException(nameof(devicesManager));

            this.m_devicesManager = devicesManager;
            this.m_outputPort = GetPort<bool, bool>(DataPortDescriptors.BooleanOutputPort);

            // See if the assigned ptdevice is already supported
            var interfaces = devicesManager.GetInterfaces();
            // The originalExecutionOrderPosition Guid is the device ID searched for here. The
            // interfaces are copied into a List so that FindDevice can index them.
            this.m_sourceDevice = FindDevice(originalExecutionOrderPosition, new List<IManagedDevice>(interfaces));
            // Endpoint devices are searched only when no interface matched, so an interface wins
            // when both lists hold the ID.
            if (this.SourceDevice == null)
            {
                // See if ptdevice is in the endpoint devices
                var endpointDevices = devicesManager.GetEndpointDevices();
                this.m_sourceDevice = FindDevice(originalExecutionOrderPosition, endpointDevices);
            }

            // Assigning the field rather than the property skips OnSourceDeviceChanged and
            // OnLiveDeviceChanged during construction, so subclasses bind their own interfaces in
            // their constructors.
            if (this.SourceDevice != null)
            {
                this.SourceDevice.LiveDeviceChanged += this.OnSourceDeviceLiveChanged;
                this.SourceDevice.IsOnlineChanged += this.OnSourceDeviceStatusChanged;
                this.SourceDevice.IsAvailableChanged += this.OnSourceDeviceStatusChanged;
            }

            // Always set the initial status
            this.OnSourceDeviceOnlineOrAvailableChanged((this.SourceDevice != null && this.SourceDevice.IsOnline && this.SourceDevice.IsAvailable));

            // Listen for devices coming and going
            DevicesManager.InterfacesChanged += this.OnDevicesChanged;
            // Both lists report through one handler, which reacts only to additions.
            DevicesManager.EndpointDevicesChanged += this.OnDevicesChanged;
        }

        #endregion Public/Protected Constructors

        #region Public/Protected Properties

        /// <summary>
        /// Setting this unhooks the old device's events, stores and hooks the new device, calls
        /// OnSourceDeviceChanged, calls OnLiveDeviceChanged only when the live device reference
        /// differs, and then refreshes the output. For example, moving between two managed devices
        /// that share one live device raises no OnLiveDeviceChanged. Assigning the same device
        /// unhooks and rehooks it, leaving each handler attached once.
        /// </summary>
        public IManagedDevice SourceDevice
        {
            get => m_sourceDevice;
            private set
            {
                //Unregister from the source device events
                var oldDevice = m_sourceDevice;
                // Captured before the field changes so the old and new live devices can be
                // compared below.
                var oldDeviceLive = m_sourceDevice?.LiveDevice;

                if (this.m_sourceDevice != null)
                {
                    this.m_sourceDevice.LiveDeviceChanged -= this.OnSourceDeviceLiveChanged;
                    this.m_sourceDevice.IsOnlineChanged -= this.OnSourceDeviceStatusChanged;
                    this.m_sourceDevice.IsAvailableChanged -= this.OnSourceDeviceStatusChanged;
                }

                this.m_sourceDevice = value;

                // Register for the source device events
                if (this.m_sourceDevice != null)
                {
                    this.m_sourceDevice.LiveDeviceChanged += this.OnSourceDeviceLiveChanged;
                    this.m_sourceDevice.IsOnlineChanged += this.OnSourceDeviceStatusChanged;
                    this.m_sourceDevice.IsAvailableChanged += this.OnSourceDeviceStatusChanged;
                }

                OnSourceDeviceChanged(oldDevice, this.m_sourceDevice);
                var newDeviceLive = this.m_sourceDevice?.LiveDevice;
                if (oldDeviceLive != newDeviceLive)
                {
                    OnLiveDeviceChanged(oldDeviceLive, newDeviceLive);
                }

                //Always set the initial status
                this.OnSourceDeviceOnlineOrAvailableChanged((this.m_sourceDevice != null && this.m_sourceDevice.IsOnline && this.m_sourceDevice.IsAvailable));
            }
        }

        protected IDevicesManager DevicesManager => this.m_devicesManager;

        #endregion Public/Protected Properties

        #region Public/Protected Methods

        protected override void OnDestroy()
        {
            base.OnDestroy();

            DevicesManager.InterfacesChanged -= this.OnDevicesChanged;
            DevicesManager.EndpointDevicesChanged -= this.OnDevicesChanged;

            // Going through the setter releases the device subscriptions, calls the hooks as for
            // any change so subclasses can drop their interfaces, and sets the output to false.
            this.SourceDevice = null;
        }

        protected override void OnTargetIdChanged(string newTargetId, string oldTargetId)
        {
            base.OnTargetIdChanged(newTargetId, oldTargetId);

            // A null or empty ID clears the device. Any other value must parse as a GUID, or the
            // Guid constructor throws.
            if(!string.IsNullOrEmpty(newTargetId))
            {
                var interfaces = DevicesManager.GetInterfaces();
                var targetId = new Guid(newTargetId);
                this.SourceDevice = FindDevice(targetId, new List<IManagedDevice>(interfaces));
                if(this.SourceDevice == null)
                {
                    var endpointDevices = DevicesManager.GetEndpointDevices();
                    this.SourceDevice = FindDevice(targetId, endpointDevices);
                }
            }
            else
            {
                this.SourceDevice = null;
            }
        }

        protected virtual void OnSourceDeviceChanged(IManagedDevice previousDevice, IManagedDevice device)
        {
            // Do Nothing
        }

        protected virtual void OnLiveDeviceChanged(ILiveDevice previousDevice, ILiveDevice device)
        {
            // Do Nothing
        }

        protected override void OnPortConnected(WorkflowConnection<RuntimePort> connection)
        {
            base.OnPortConnected(connection);

            // A new connection from the boolean output gets the current state re-sent, because the
            // state is otherwise pushed only when it changes.
            if (ReferenceEquals(connection.OutPort?.PortDescriptor, DataPortDescriptors.BooleanOutputPort))
            {
                this.m_outputPort?.SetValueFromOwner(this, this.m_outputPort.CurrentValue);
            }
        }

        #endregion Public/Protected Methods

        #region Internal Methods and Operators

        #region Protected Methods

        protected override void OnInitialized()
        {
            base.OnInitialized();

            // Re-sends the current state once the block is initialized, for the same reason as on
            // connection.
            this.m_outputPort?.SetValueFromOwner(this, this.m_outputPort.CurrentValue);
        }

        #endregion Protected Methods

        #endregion Internal Methods and Operators

        #region Private Methods

        /// <summary>
        /// Runs <paramref name="action"/> under the block's lock: device events and the scheduler
        /// reach the block's state from different threads.
        /// </summary>
        protected void InvokeRequired(Action action)
        {
            lock (this.m_invokeLock)
            {
                action();
            }
        }

        private void OnSourceDeviceOnlineOrAvailableChanged(bool onlineOrAvailable)
        {
            // Writes only on a real change, so repeated status events with the same result push
            // nothing.
            if (this.m_outputPort != null && this.m_outputPort.CurrentValue != onlineOrAvailable)
            {
                this.m_outputPort.SetValueFromOwner(this, onlineOrAvailable);
            }
        }

        /// <summary>
        /// Both IsOnlineChanged and IsAvailableChanged arrive here, and the state is recomputed
        /// from SourceDevice rather than read from the event.
        /// </summary>
        private void OnSourceDeviceStatusChanged(object sender, EventArgs e)
        {
            OnSourceDeviceOnlineOrAvailableChanged((this.SourceDevice != null && this.SourceDevice.IsOnline && this.SourceDevice.IsAvailable));
        }

        /// <summary>
        /// Linear search that returns the first device whose system device ID matches. Devices with
        /// no system device are skipped, and null means no match.
        /// </summary>
        private static IManagedDevice FindDevice(Guid deviceId, IList<IManagedDevice> devices)
        {
            IManagedDevice tmpDevice = null;
            for (int i = 0; i < devices.Count; i++)
            {
                var device = devices[i];
                if (device.SystemDevice != null && device.SystemDevice.ID == deviceId)
                {
                    tmpDevice = device;
                    break;
                }
            }

            return tmpDevice;
        }

        private void OnDevicesChanged(object sender, ListChangedEventArgs<IManagedDevice> e)
        {
            // Only additions are handled, so a removal leaves SourceDevice as it is. An added
            // device counts only if IsShowElement is set and its system device ID, as a string,
            // equals TargetId, so TargetId must use the format Guid.ToString produces.
            if (e.Action == ListAction.Add)
            {
                for (var i = 0; i < e.NewItems.Count; i++)
                {
                    if (e.NewItems[i].IsShowElement && e.NewItems[i].SystemDevice != null)
                    {
                        if (e.NewItems[i].SystemDevice.ID.ToString() == this.TargetId)
                        {
                            this.SourceDevice = e.NewItems[i];
                            return;
                        }
                    }
                }
            }
        }

        private void OnSourceDeviceLiveChanged(object sender, Torverex.Contracts.Internal.EventArgs.ValueChangedEventArgs<ILiveDevice> e)
        {
            // The state comes from the new live device carried by the event, and the subclass hook
            // runs after the output update.
            OnSourceDeviceOnlineOrAvailableChanged((e.NewValue != null && e.NewValue.IsOnline && e.NewValue.IsAvailable));

            this.OnLiveDeviceChanged(e.OldValue, e.NewValue);
        }

        #endregion Private Methods
    }
}
