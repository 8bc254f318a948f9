/*
 * Turns DALI devices into runtime workflow blocks. Each factory builds its block from a block id,
 * and most of them first look up the matching design-time block and turn its TargetId text into a
 * Guid. The input blocks attach to the line engine that serves their managed live device and pass
 * on only the signals for their own target: the light sensor publishes a percentage, and the PIR
 * block fires motion events and can hold a presence flag with a restartable timer. The observer
 * block filters device state changes from the DALI manager and queues them. When the workflow runs
 * it, it empties that queue onto its output ports.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Timers;
using Torverex.Devices.Arrangement;
using Torverex.Devices.Contracts.Internal.Configuration;
using Torverex.Devices.Contracts.Internal.Configuration.Attributes;
using Torverex.Devices.Contracts.Internal.Configuration.Schema.OLD;
using Torverex.Devices.Contracts.Internal.Configuration.Types;
using Torverex.Devices.Contracts.Internal.Dali.Engine;
using Torverex.Devices.Contracts.Internal.DeviceManagement;
using Torverex.Devices.Contracts.Internal.Interfaces.Dali;
using Torverex.Devices.Contracts.Internal.TypeDiscovery;
using Torverex.Devices.Interfaces.Dali;
using Torverex.OldRenderEngine.Dali;
using SympholightCore.DaliSL;
using SympholightCore.Workflow;
using SympholightCore.Workflow.Blocks.Dali.Model;
using SympholightCore.Workflow.Engine;
using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.Descriptors;

namespace SympholightCore.Workflow.Blocks.Dali.Runtime
{
    using Math = System.Math;

    /// <summary>
    /// Builds group blocks from their design-time counterparts.
    /// </summary>
    internal sealed class DaliGroupBlockFactory : RuntimeBlockFactory
    {
        private readonly IDesignTimeWorkflowModel _workflowModel;
        private readonly ExternalDaliManager _externalDaliManager;

        public DaliGroupBlockFactory(IDesignTimeWorkflowModel workflowModel, ExternalDaliManager externalDaliManager)
            : base(DaliGroupBlock.Type)
        {
            // Both dependencies are required, so construction fails at once rather than at first
            // use.
            if (workflowModel == null)
            {
                throw new ArgumentException("workflowModel");
            }
            if (externalDaliManager == null)
            {
                throw new ArgumentException("externalDaliManager");
            }

            _workflowModel = workflowModel;
            _externalDaliManager = externalDaliManager;
        }

        internal override RuntimeBlock CreateRuntimeBlock(RuntimeWorkflowModel owner, INotifyInitialized attachedToRuntimeModelOwner, Guid blockId, object usagePath, WorkflowScheduleModes scheduleMode, Guid modelVersion)
        {
            RuntimeDaliGroupBlock runtimeBlock = null;

            // The cast yields null when the id is unknown or belongs to another block kind, and
            // the method then returns null instead of a block.
            var daliGroupDesignTimeBlock = _workflowModel.FindBlockByBlockId(blockId) as DaliGroupDesignTimeBlock;
            if (daliGroupDesignTimeBlock != null)
            {
                // An empty or null TargetId becomes Guid.Empty, and any other text must be a valid
                // Guid, because the Guid constructor throws FormatException otherwise.
                var targetId = string.IsNullOrEmpty(daliGroupDesignTimeBlock.TargetId) ? Guid.Empty : new Guid(daliGroupDesignTimeBlock.TargetId);
                runtimeBlock = new RuntimeDaliGroupBlock(owner, attachedToRuntimeModelOwner, _externalDaliManager, blockId, usagePath, scheduleMode, modelVersion, targetId);
            }

            return runtimeBlock;
        }
    }

    /// <summary>
    /// Base class for blocks fed by a DALI input device. It keeps one handler on the line engine of
    /// the managed live device and forwards only the events whose DeviceId equals its target.
    /// </summary>
    internal abstract class RuntimeDaliInputBlock : RuntimeDeviceBlock
    {
        private readonly ExternalDaliManager _externalDaliManager;
        /// <summary>
        /// Compared against every incoming signal, and replaced whenever the target id changes.
        /// </summary>
        private Guid _targetId;
        /// <summary>
        /// Subscription happens only when the live device's Type equals this value, so each
        /// subclass limits itself to one kind of input device.
        /// </summary>
        public abstract ISystemDeviceType InputDeviceType { get; }

        /// <summary>
        /// Called only for signals from the current target. It runs on whichever thread the line
        /// engine raises its event.
        /// </summary>
        protected abstract void OnInputSignal(DaliInputSignalEventArgs e);

        protected RuntimeDaliInputBlock(RuntimeWorkflowModel owner, INotifyInitialized attachedToRuntimeModelOwner, IBlockType blockType, IDevicesManager owningDevicesManager, ExternalDaliManager externalDaliManager, Guid blockId, object usagePath, WorkflowScheduleModes scheduleMode, Guid modelVersion, Guid targetId)
            : base(owner, attachedToRuntimeModelOwner, blockType, owningDevicesManager, blockId, usagePath, scheduleMode, modelVersion, targetId)
        {
            if (externalDaliManager == null)
            {
                throw new ArgumentNullException("externalDaliManager");
            }

            _targetId = targetId;
            _externalDaliManager = externalDaliManager;

            // Subscribes during construction, so signals can arrive as soon as the base
            // constructor has attached a matching live device.
            SubscribeToLineEngine();
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();

            // Detaches from the line engine so the engine stops calling into a destroyed block.
            UnsubscribeFromLineEngine();
        }

        protected override void OnManagedDeviceChanged(IManagedDevice oldValue, IManagedDevice newValue)
        {
            // Unsubscribe goes through the live device still reachable at this point, and the
            // resubscribe picks up the new one.
            UnsubscribeFromLineEngine();
            SubscribeToLineEngine();
        }

        protected override void OnTargetIdChanged(string newTargetId, string oldTargetId)
        {
            // Detaches before the base handling runs, while the current live device still names
            // the line engine to detach from.
            UnsubscribeFromLineEngine();

            base.OnTargetIdChanged(newTargetId, oldTargetId);

            // An empty id clears the target. In that case the block stays unsubscribed, because
            // the next check skips subscription for Guid.Empty.
            _targetId = string.IsNullOrEmpty(newTargetId) ? Guid.Empty : new Guid(newTargetId);

            if (_targetId != Guid.Empty)
            {
                SubscribeToLineEngine();
            }
        }

        protected void SubscribeToLineEngine()
        {
            // A missing managed device, a live device that is not a DALI device, or a device of
            // another input type all leave the block unsubscribed.
            var iLiveDaliDevice = ManagedDevice?.LiveDevice as ILiveDaliDevice;
            if (iLiveDaliDevice != null && iLiveDaliDevice.Type == InputDeviceType)
            {
                SubscribeToLineEngine(iLiveDaliDevice);
            }
        }

        protected void SubscribeToLineEngine(ILiveDaliDevice liveDaliDevice)
        {
            // The line engine is chosen by the LineEngineId in the device identifier. If the
            // manager has no engine for that id, nothing is subscribed.
            var daliLineEngine = _externalDaliManager?.GetLineEngine(liveDaliDevice.Identifier.LineEngineId);
            if (daliLineEngine != null)
            {
                // Removing before adding keeps exactly one handler, even when this runs
                // repeatedly, for example from OnLiveDeviceChanged, which subscribes without
                // unsubscribing first.
                daliLineEngine.DeviceInputSignal -= OnDeviceInputSignal;
                daliLineEngine.DeviceInputSignal += OnDeviceInputSignal;
            }
        }

        protected void UnsubscribeFromLineEngine()
        {
            if (_externalDaliManager != null)
            {
                var iLiveDaliDevice = ManagedDevice?.LiveDevice as ILiveDaliDevice;
                if (iLiveDaliDevice != null)
                {
                    var daliLineEngine = _externalDaliManager.GetLineEngine(iLiveDaliDevice.Identifier.LineEngineId);
                    if (daliLineEngine != null)
                    {
                        daliLineEngine.DeviceInputSignal -= OnDeviceInputSignal;
                    }
                }
            }
        }

        /// <summary>
        /// Subscribes only. The duplicate guard in SubscribeToLineEngine keeps the handler count at
        /// one.
        /// </summary>
        protected override void OnLiveDeviceChanged(ILiveDevice oldValue, ILiveDevice newValue)
        {
            SubscribeToLineEngine();
        }

        /// <summary>
        /// One line engine raises signals for every device on its line, so this filter passes on
        /// only those from the target device.
        /// </summary>
        private void OnDeviceInputSignal(object sender, DaliInputSignalEventArgs e)
        {
            if (e.DeviceId == _targetId)
            {
                OnInputSignal(e);
            }
        }
    }

    /// <summary>
    /// Reports the light level as a percentage of the sensor's value range on its lux port.
    /// </summary>
    internal sealed class RuntimeDaliLightSensorBlock : RuntimeDaliInputBlock
    {
        private readonly RuntimeDataPort<double> _luxPort;
        /// <summary>
        /// Written by OnInputSignal on the line engine thread, and read by RunInternal when the
        /// workflow runs the block.
        /// </summary>
        private double _luxPercentage;

        public RuntimeDaliLightSensorBlock(RuntimeWorkflowModel owner, INotifyInitialized attachedToRuntimeModelOwner, IDevicesManager owningDevicesManager, ExternalDaliManager externalDaliManager, Guid blockId, object usagePath, WorkflowScheduleModes scheduleMode, Guid modelVersion, Guid targetId)
            : base(owner, attachedToRuntimeModelOwner, DaliLightSensorBlockDefinition.Type, owningDevicesManager, externalDaliManager, blockId, usagePath, scheduleMode, modelVersion, targetId)
        {
            // The lux port is mandatory, and a model without it fails at construction.
            _luxPort = GetPort<double, double>(DaliLightSensorBlockDefinition.LuxPort);
            if (_luxPort == null)
            {
                throw new InvalidOperationException("Lux port must be found. Please check the configuration of your model.");
            }
        }

        public override ISystemDeviceType InputDeviceType => DaliInputTypes.DaliLightSensor;

        /// <summary>
        /// Publishes the most recent percentage. Before any signal it publishes 0, the field's
        /// default.
        /// </summary>
        protected override bool RunInternal(object initiator, object initiatorDescriptor, RuntimePort remoteInitiator, out List<RuntimeBlock> waitingForBlocks, ref bool blockRequestedReschedule)
        {
            waitingForBlocks = null;
            _luxPort.SetValueFromOwner(this, _luxPercentage);

            return true;
        }

        protected override void OnInputSignal(DaliInputSignalEventArgs e)
        {
            // Asks the workflow to run this block, so that RunInternal pushes the value computed
            // below to the lux port.
            Owner.ScheduleBlock(this);

            // Worked example: Value 300, ValueMin 0 and ValueMax 1000 give 300 * 100 / 1000 = 30.
            // The absolute difference means a value below ValueMin still gives a positive
            // percentage.
            var num = Math.Abs(e.Value - e.ValueMin);
            var num2 = e.ValueMax - e.ValueMin;
            _luxPercentage = num * 100.0 / num2;
        }
    }

    /// <summary>
    /// Builds light sensor blocks. The device manager, the workflow model and the DALI manager are
    /// all required.
    /// </summary>
    internal sealed class DaliLightSensorBlockFactory : RuntimeBlockFactory
    {
        private readonly IDevicesManager _deviceManager;
        private readonly IDesignTimeWorkflowModel _workflowModel;
        private readonly ExternalDaliManager _externalDaliManager;

        public DaliLightSensorBlockFactory(IDevicesManager deviceManager, IDesignTimeWorkflowModel workflowModel, ExternalDaliManager externalDaliManager)
            : base(DaliLightSensorBlockDefinition.Type)
        {
            if (deviceManager == null)
            {
                throw new ArgumentNullException("deviceManager");
            }
            if (workflowModel == null)
            {
                throw new ArgumentNullException("workflowModel");
            }
            if (externalDaliManager == null)
            {
                throw new ArgumentNullException("externalDaliManager");
            }

            _deviceManager = deviceManager;
            _workflowModel = workflowModel;
            _externalDaliManager = externalDaliManager;
        }

        internal override RuntimeBlock CreateRuntimeBlock(RuntimeWorkflowModel owner, INotifyInitialized attachedToRuntimeModelOwner, Guid blockId, object usagePath, WorkflowScheduleModes scheduleMode, Guid modelVersion)
        {
            RuntimeDaliLightSensorBlock runtimeBlock = null;

            // Returns null when the id is missing or belongs to another block kind.
            var designTimeBlock = _workflowModel.FindBlockByBlockId(blockId) as DaliLightSensorDesignTimeBlock;
            if (designTimeBlock != null)
            {
                // Same TargetId rule as the group factory: empty gives Guid.Empty, and any other
                // text must parse as a Guid.
                var targetId = string.IsNullOrEmpty(designTimeBlock.TargetId) ? Guid.Empty : new Guid(designTimeBlock.TargetId);
                runtimeBlock = new RuntimeDaliLightSensorBlock(owner, attachedToRuntimeModelOwner, _deviceManager, _externalDaliManager, blockId, usagePath, scheduleMode, modelVersion, targetId);
            }

            return runtimeBlock;
        }
    }

    internal sealed partial class RuntimeDaliObserverBlock : RuntimeBlock
    {
        /// <summary>
        /// Holds state changes accepted on the event thread until RunInternal drains them on the
        /// workflow side. The concurrent queue allows enqueue and dequeue from different threads.
        /// </summary>
        private readonly ConcurrentQueue<DaliDeviceStateEventArgs> _pendingStates = new ConcurrentQueue<DaliDeviceStateEventArgs>();
        /// <summary>
        /// Guards the filter, the target and the observed device set against the event thread and
        /// the workflow thread.
        /// </summary>
        private readonly object _syncRoot = new object();
        private readonly ExternalDaliManager _externalDaliManager;
        private readonly LayoutModel _layoutModel;
        private readonly ISystemModel _systemModel;
        /// <summary>
        /// Devices accepted when the target is a group. A state change passes only when its
        /// DeviceId matches one of them.
        /// </summary>
        private readonly HashSet<ISystemDevice> _observedDevices = new HashSet<ISystemDevice>();
        /// <summary>
        /// The last published key. Starting empty means the first complete state always fires.
        /// </summary>
        private string _lastStateKey;
        /// <summary>
        /// Item1 is the required state kind, and the default value accepts every kind. Item2 holds
        /// the boxed sub-state enum for that kind.
        /// </summary>
        private Tuple<DaliDeviceStateEventArgs.DeviceStateType, object> _stateFilter;
        private DaliObserverBlockTarget _target;
        /// <summary>
        /// Holds the layout id and the group id, which are passed to UnsubscribeFromGroup in that
        /// order.
        /// </summary>
        private Tuple<Guid, Guid> _observedGroup;

        public RuntimeDaliObserverBlock(RuntimeWorkflowModel owner, INotifyInitialized attachedToRuntimeModelOwner, IBlockType blockType, Guid blockId, object usagePath, WorkflowScheduleModes scheduleMode, Guid modelVersion, ExternalDaliManager externalDaliManager, LayoutModel layoutManager, ISystemModel systemModel, string description = null)
            : base(owner, attachedToRuntimeModelOwner, blockType, blockId, usagePath, scheduleMode, modelVersion, description)
        {
            _externalDaliManager = externalDaliManager;
            _layoutModel = layoutManager;
            _systemModel = systemModel;
            _lastStateKey = string.Empty;

            // Both handlers are registered here and removed in OnDestroy.
            _layoutModel.LayoutGroupsListChanged += OnLayoutGroupsListChanged;
            externalDaliManager.DeviceStateChanged += OnDeviceStateChanged;
        }

        /// <summary>
        /// Returns true only if at least one queued state was dequeued during this run, even if
        /// none of them reached the ports.
        /// </summary>
        protected override bool RunInternal(object initiator, object initiatorDescriptor, RuntimePort remoteInitiator, out List<RuntimeBlock> waitingForBlocks, ref bool blockRequestedReschedule)
        {
            waitingForBlocks = null;
            var result = false;

            var stateChangedPort = GetPort(DaliObserverBlockDefinition.StateChangedPort) as RuntimeEventPort;
            if (stateChangedPort != null)
            {
                // Drains everything queued so far, including states enqueued while this loop runs.
                while (!_pendingStates.IsEmpty)
                {
                    DaliDeviceStateEventArgs stateArgs;
                    if (_pendingStates.TryDequeue(out stateArgs))
                    {
                        result = true;

                        string text;
                        string text2;
                        string text3;
                        lock (_syncRoot)
                        {
                            // In device mode the name comes from the system model. In group mode
                            // it comes only from the observed device set, so an unknown device
                            // yields an empty name.
                            ISystemDevice systemDevice2 = _target == DaliObserverBlockTarget.DaliDevice ? _systemModel.GetDevice(stateArgs.DeviceId) : _observedDevices.FirstOrDefault(d => ((IAttributedElement)d).ID == stateArgs.DeviceId);
                            text = systemDevice2 != null ? systemDevice2.Name : string.Empty;
                            text2 = GetEnumDescription(stateArgs.SubState);
                            text3 = stateArgs.State.ToString();
                        }

                        // A state with no device name, no state text or no sub-state text is
                        // consumed but never published.
                        if (!string.IsNullOrEmpty(text) && !string.IsNullOrEmpty(text3) && !string.IsNullOrEmpty(text2))
                        {
                            SetPortValue<string, string>(DaliObserverBlockDefinition.DeviceNamePort, text);
                            SetPortValue<string, string>(DaliObserverBlockDefinition.StatePort, text3);
                            SetPortValue<string, string>(DaliObserverBlockDefinition.SubStatePort, text2);
                            // Worked example: device Lamp1 in state Warning with sub-state
                            // Overheat gives the key -Lamp1-Warning-Overheat-. A second identical
                            // report updates the ports but does not fire the event again.
                            var text4 = "-" + text + "-" + text3 + "-" + text2 + "-";
                            if (!text4.Equals(_lastStateKey))
                            {
                                _lastStateKey = text4;
                                stateChangedPort.Fire();
                            }
                        }
                    }
                }
            }

            return result;
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            // Removes every subscription made in the constructor, plus the one on the observed
            // group, so later events no longer queue or schedule this block.
            _externalDaliManager.DeviceStateChanged -= OnDeviceStateChanged;

            _layoutModel.LayoutGroupsListChanged -= OnLayoutGroupsListChanged;
            if (_observedGroup != null)
            {
                UnsubscribeFromGroup(_observedGroup.Item1, _observedGroup.Item2);
                _observedGroup = null;
            }

            _observedDevices.Clear();
        }

        /// <summary>
        /// Builds the state filter as properties are created. StateTypeProperty must come first,
        /// because the sub-state branches read Item1 from the filter it creates.
        /// </summary>
        protected override void OnPropertyCreated(RuntimeBlockProperty property)
        {
            base.OnPropertyCreated(property);
            lock (_syncRoot)
            {
                if (property.Descriptor == DaliObserverBlockDefinition.StateTypeProperty)
                {
                    // Setting the state kind resets the sub-state to null, and a later sub-state
                    // property fills it in.
                    _stateFilter = new Tuple<DaliDeviceStateEventArgs.DeviceStateType, object>(((RuntimeEnumProperty<DaliDeviceStateEventArgs.DeviceStateType>)property).Value, null);
                }
                else if (property.Descriptor == DaliObserverBlockDefinition.ConnectionStateProperty)
                {
                    _stateFilter = new Tuple<DaliDeviceStateEventArgs.DeviceStateType, object>(_stateFilter.Item1, ((RuntimeEnumProperty<DaliDeviceInfoStateEventArgs.DeviceStateConnectionType>)property).Value);
                }
                else if (property.Descriptor == DaliObserverBlockDefinition.WarningStateProperty)
                {
                    _stateFilter = new Tuple<DaliDeviceStateEventArgs.DeviceStateType, object>(_stateFilter.Item1, ((RuntimeEnumProperty<DaliDeviceWarningStateEventArgs.DeviceStateWarningType>)property).Value);
                }
                else if (property.Descriptor == DaliObserverBlockDefinition.ErrorStateProperty)
                {
                    _stateFilter = new Tuple<DaliDeviceStateEventArgs.DeviceStateType, object>(_stateFilter.Item1, ((RuntimeEnumProperty<DaliDeviceErrorStateEventArgs.DeviceStateErrorType>)property).Value);
                }
            }
        }

        /// <summary>
        /// Locates the group by layout id and then by group id. If either is missing, nothing is
        /// subscribed.
        /// </summary>
        private void SubscribeToGroup(Guid layoutId, Guid groupId)
        {
            var layout = _layoutModel.GetLayout(layoutId);
            var layoutGroup = layout?.Groups.FirstOrDefault(g => g.ID == groupId);
            if (layoutGroup != null)
            {
                layoutGroup.GroupItemsListChanged += OnGroupItemsListChanged;
            }
        }

        private void UnsubscribeFromGroup(Guid layoutId, Guid groupId)
        {
            var layout = _layoutModel.GetLayout(layoutId);
            var layoutGroup = layout?.Groups.FirstOrDefault(g => g.ID == groupId);
            if (layoutGroup != null)
            {
                layoutGroup.GroupItemsListChanged -= OnGroupItemsListChanged;
            }
        }

        /// <summary>
        /// When the observed group is removed from a layout, its item-change handler is detached so
        /// the removed group no longer reaches this block. _observedGroup itself is left as it was.
        /// </summary>
        private void OnLayoutGroupsListChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.Action == NotifyCollectionChangedAction.Remove && _observedGroup != null)
            {
                var layoutGroup = e.OldItems.Cast<LayoutGroup>().FirstOrDefault(IsObservedGroup);
                if (layoutGroup != null)
                {
                    layoutGroup.GroupItemsListChanged -= OnGroupItemsListChanged;
                }
            }
        }

        /// <summary>
        /// Acts only in group mode and only for the observed group, refreshing the device set when
        /// that group's items change.
        /// </summary>
        private void OnGroupItemsListChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (_target == DaliObserverBlockTarget.DaliGroup && sender is LayoutGroup layoutGroup && _observedGroup != null && _observedGroup.Item2 == layoutGroup.ID)
            {
                RefreshObservedDevices(DaliObserverBlockTarget.DaliGroup);
            }
        }

        /// <summary>
        /// Runs on the DALI manager's thread. Only accepted states are queued, and each accepted
        /// state schedules the block once.
        /// </summary>
        private void OnDeviceStateChanged(object sender, DaliDeviceStateEventArgs e)
        {
            // While the block is disabled, state changes are dropped rather than queued.
            if (Enabled)
            {
                var flag = false;
                lock (_syncRoot)
                {
                    // A filter whose state kind is the default accepts every state and skips the
                    // sub-state and target checks below.
                    if (_stateFilter.Item1 == default(DaliDeviceStateEventArgs.DeviceStateType))
                    {
                        flag = true;
                    }
                    else if (e.State == _stateFilter.Item1)
                    {
                        // Turns true when the sub-state matches. A default sub-state in the filter
                        // matches any sub-state of that kind, and a state kind outside the three
                        // cases never matches.
                        var flag2 = false;
                        switch (_stateFilter.Item1)
                        {
                            case DaliDeviceStateEventArgs.DeviceStateType.Info:
                                var deviceStateConnectionType = (DaliDeviceInfoStateEventArgs.DeviceStateConnectionType)_stateFilter.Item2;
                                // The cast to the info event type relies on e.State already equal
                                // to Info, so the concrete event type is expected to follow its
                                // state kind.
                                flag2 = deviceStateConnectionType == default(DaliDeviceInfoStateEventArgs.DeviceStateConnectionType) || deviceStateConnectionType == ((DaliDeviceInfoStateEventArgs)e).ConnectionState;
                                break;
                            case DaliDeviceStateEventArgs.DeviceStateType.Warning:
                                var deviceStateWarningType = (DaliDeviceWarningStateEventArgs.DeviceStateWarningType)_stateFilter.Item2;
                                flag2 = deviceStateWarningType == default(DaliDeviceWarningStateEventArgs.DeviceStateWarningType) || deviceStateWarningType == ((DaliDeviceWarningStateEventArgs)e).WarningState;
                                break;
                            case DaliDeviceStateEventArgs.DeviceStateType.Error:
                                var deviceStateErrorType = (DaliDeviceErrorStateEventArgs.DeviceStateErrorType)_stateFilter.Item2;
                                flag2 = deviceStateErrorType == default(DaliDeviceErrorStateEventArgs.DeviceStateErrorType) || deviceStateErrorType == ((DaliDeviceErrorStateEventArgs)e).ErrorState;
                                break;
                        }

                        if (_target == DaliObserverBlockTarget.DaliDevice)
                        {
                            // Device mode accepts any device that the system model resolves to a
                            // DALI ballast type, not only one chosen device.
                            if (flag2 && DaliBallastType.IsDaliDevice(_systemModel.GetDevice(e.DeviceId)))
                            {
                                flag = true;
                            }
                        }
                        else if (flag2)
                        {
                            // Group mode accepts only devices in the observed set. A Guid.Empty
                            // DeviceId is rejected outright.
                            var systemDevice = _observedDevices.FirstOrDefault(d => e.DeviceId != Guid.Empty && ((IAttributedElement)d).ID == e.DeviceId);
                            if (systemDevice != null)
                            {
                                flag = true;
                            }
                        }
                    }
                }
                if (flag)
                {
                    _pendingStates.Enqueue(e);
                    Owner.ScheduleBlock(this);
                }
            }
        }

        /// <summary>
        /// Returns the text of the enum member's DescriptionAttribute, or the member name when it
        /// has none. A null value returns null, which RunInternal treats as missing.
        /// </summary>
        private static string GetEnumDescription(Enum enumValue)
        {
            var text = enumValue?.ToString();
            if (!string.IsNullOrEmpty(text))
            {
                // GetField finds nothing for values that are not a single named member, such as
                // combined flags, so those fall back to their ToString text.
                var field = enumValue.GetType().GetField(text);
                var customAttributes = field?.GetCustomAttributes(typeof(DescriptionAttribute), false) as DescriptionAttribute[];
                if (customAttributes != null && customAttributes.Length != 0)
                {
                    return customAttributes[0].Description;
                }
            }

            return text;
        }

        /// <summary>
        /// Requires _observedGroup to be set. The one caller checks this before use.
        /// </summary>
        private bool IsObservedGroup(LayoutGroup group)
        {
            return group.ID == _observedGroup.Item2;
        }
    }

    /// <summary>
    /// Builds observer blocks without consulting the design-time model, so it always returns a
    /// block.
    /// </summary>
    internal sealed class DaliObserverBlockFactory : RuntimeBlockFactory
    {
        private readonly ExternalDaliManager _externalDaliManager;
        private readonly LayoutModel _layoutManager;
        private readonly ISystemModel _systemModel;

        public DaliObserverBlockFactory(ExternalDaliManager externalDaliManager, LayoutModel layoutManager, ISystemModel systemModel)
            : base(DaliObserverBlockDefinition.Type)
        {
            if (externalDaliManager == null)
            {
                throw new ArgumentNullException("externalDaliManager");
            }
            if (layoutManager == null)
            {
                throw new ArgumentNullException("layoutManager");
            }
            if (systemModel == null)
            {
                throw new ArgumentNullException("systemModel");
            }

            _externalDaliManager = externalDaliManager;
            _layoutManager = layoutManager;
            _systemModel = systemModel;
        }

        internal override RuntimeBlock CreateRuntimeBlock(RuntimeWorkflowModel owner, INotifyInitialized attachedToRuntimeModelOwner, Guid blockId, object usagePath, WorkflowScheduleModes scheduleMode, Guid modelVersion)
        {
            // No description is supplied, so the block is created with null and the base receives
            // that value.
            var description = default(string);
            return new RuntimeDaliObserverBlock(owner, attachedToRuntimeModelOwner, DaliObserverBlockDefinition.Type, blockId, usagePath, scheduleMode, modelVersion, _externalDaliManager, _layoutManager, _systemModel, description);
        }
    }

    internal sealed partial class RuntimeDaliPirBlock : RuntimeDaliInputBlock
    {
        private readonly RuntimeEventPort _motionDetectedPort;
        private readonly RuntimeEventPort _motionEndedPort;
        /// <summary>
        /// Copied under RunSynchronized because the property setter and the line engine thread both
        /// touch it.
        /// </summary>
        private bool _useTimeout;
        private readonly Timer _timer;
        /// <summary>
        /// In seconds. The timer interval is derived from it in milliseconds.
        /// </summary>
        private double _timeoutSeconds;

        public override ISystemDeviceType InputDeviceType => DaliInputTypes.DaliPir;

        protected override void OnDestroy()
        {
            base.OnDestroy();
            // Detaches the elapse handler so a timer still running cannot fire events from a
            // destroyed block.
            _timer.Elapsed -= OnTimerElapsed;
        }

        /// <summary>
        /// Does nothing when run. All output comes from the input handler and the timer.
        /// </summary>
        protected override bool RunInternal(object initiator, object initiatorDescriptor, RuntimePort remoteInitiator, out List<RuntimeBlock> waitingForBlocks, ref bool blockRequestedReschedule)
        {
            waitingForBlocks = null;
            return true;
        }

        protected override void OnInputSignal(DaliInputSignalEventArgs e)
        {
            // Only a value of 1 counts as motion, and every other input value is ignored.
            if (e.Value == 1)
            {
                var useTimeout = false;
                RunSynchronized(() => useTimeout = _useTimeout);
                // Without the timeout option, every motion signal fires motion detected, and the
                // presence port and the timer are left untouched.
                if (!useTimeout)
                {
                    _motionDetectedPort.Fire();
                    return;
                }

                // Only the first motion in a quiet period fires motion detected and sets presence
                // true.
                if (!_timer.Enabled)
                {
                    _motionDetectedPort.Fire();
                    _timer.Start();
                    var runtimeDataPort = GetPort<bool, bool>(DaliPirBlockDefinition.PresencePort);
                    runtimeDataPort?.SetValueFromOwner(this, true);
                }
                else
                {
                    // Stopping and then starting the timer restarts the countdown. For example,
                    // with a 30 s timeout and motion at 0 s and 20 s, motion ended fires at 50 s.
                    _timer.Stop();
                    _timer.Start();
                }
            }
        }

        protected override void OnPropertyChanged(RuntimeBlockProperty property)
        {
            base.OnPropertyChanged(property);
            if (property.Descriptor == DaliPirBlockDefinition.UseTimeoutProperty)
            {
                var boolProperty = (RuntimeBoolProperty)property;
                RunSynchronized(() => _useTimeout = boolProperty.Value);
            }
            else if (property.Descriptor == DaliPirBlockDefinition.TimeoutProperty)
            {
                var doubleProperty = (RuntimeDoubleProperty)property;
                RunSynchronized(() =>
                {
                    _timeoutSeconds = doubleProperty.Value;
                    // System.Timers.Timer takes milliseconds, so 30 s becomes 30000. A timeout of
                    // zero or less makes the timer throw, because its interval must be positive.
                    _timer.Interval = _timeoutSeconds * 1000.0;
                });
            }
        }

        /// <summary>
        /// Ends presence once the timeout has passed with no further motion. This runs on the
        /// timer's thread, not the line engine thread.
        /// </summary>
        private void OnTimerElapsed(object sender, ElapsedEventArgs e)
        {
            _motionEndedPort.Fire();
            var runtimeDataPort = GetPort<bool, bool>(DaliPirBlockDefinition.PresencePort);
            runtimeDataPort?.SetValueFromOwner(this, false);
        }
    }
}
