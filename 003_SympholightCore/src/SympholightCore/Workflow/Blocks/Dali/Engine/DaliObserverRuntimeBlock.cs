/*
 * Watches DALI device state events and republishes matching ones on workflow ports.
 * OnDeviceStateChanged, raised by the DALI manager, checks each event against the state filter
 * built in OnPropertyCreated and against the target, which is a single system device or the
 * devices in _groupDevices. It then queues the event and asks the owner to schedule the block.
 * RunInternal later drains that queue, writes name, state and details values, and triggers the
 * state-changed port only when that triple differs from the last one sent. Filter and target data
 * are guarded by _syncRoot, and OnDestroy removes the event subscriptions the block made.
 */
using A;
using Torverex.Devices.Arrangement;
using Torverex.Devices.Configuration;
using Torverex.Devices.Contracts.Internal.Configuration;
using Torverex.Devices.Interfaces.Dali;
using Torverex.OldRenderEngine.Dali;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using SympholightCore;
using SympholightCore.DaliSL;
using SympholightCore.Workflow.Blocks.Dali.Model;
using SympholightCore.Workflow.Engine;
using SympholightCore.Workflow.Model;

namespace SympholightCore.Workflow.Blocks.Dali.Engine
{
    /// <summary>
    /// Observer on Dali Input state change
    /// </summary>
    internal sealed partial class DaliObserverRuntimeBlock : RuntimeBlock
    {
        private readonly ExternalDaliManager _daliManager;
        private readonly LayoutModel _layoutModel;
        private readonly ISystemModel _systemModel;

        /// <summary>
        /// Hand-off between the event handler, which enqueues accepted events, and RunInternal,
        /// which dequeues them; a concurrent queue lets both run without taking _syncRoot.
        /// </summary>
        private readonly ConcurrentQueue<DaliDeviceStateEventArgs> _pendingStates =
            new ConcurrentQueue<DaliDeviceStateEventArgs>();

        /// <summary>
        /// Key of the last state that fired the state-changed port. It starts empty, and a built
        /// key always has non-empty parts, so the first accepted state always fires.
        /// </summary>
        private string _lastStateKey;
        /// <summary>
        /// Item1 is the required DeviceStateType, and None accepts every event. Item2 is the boxed
        /// connection, warning or error sub-state to match, or null.
        /// </summary>
        private Tuple<DaliDeviceStateEventArgs.DeviceStateType, object> _stateFilter;
        private DaliObserverBlockTarget _target;
        /// <summary>
        /// Guards _stateFilter, _target and _groupDevices, which are read both in the event handler
        /// and in RunInternal.
        /// </summary>
        private readonly object _syncRoot = new object();

        private readonly HashSet<ISystemDevice> _groupDevices =
            new HashSet<ISystemDevice>();

        /// <summary>
        /// Layout id in Item1 and group id in Item2, as passed to SubscribeToGroup and
        /// UnsubscribeFromGroup.
        /// </summary>
        private Tuple<Guid, Guid> _observedGroup;

        public DaliObserverRuntimeBlock(RuntimeWorkflowModel workflowModel, INotifyInitialized initializedNotifier,
            IBlockType blockType, Guid blockId, object blockData,
            WorkflowScheduleModes scheduleMode, Guid instanceId, ExternalDaliManager daliManager,
            LayoutModel layoutModel, ISystemModel systemModel,
            string name = null)
            : base(workflowModel, initializedNotifier, blockType, blockId, blockData, scheduleMode, instanceId, name)
            {
            _daliManager = daliManager;
            _layoutModel = layoutModel;
            _systemModel = systemModel;
            _lastStateKey = string.Empty;
            UpdateStateFilter();
            _layoutModel.LayoutGroupsListChanged += OnLayoutGroupsListChanged;
            // Subscriptions are made last, after the filter is prepared. They must be undone in
            // OnDestroy, or the layout model and DALI manager keep a reference to this block and
            // keep delivering events to it.
            daliManager.DeviceStateChanged += OnDeviceStateChanged;
        }

        protected override bool RunInternal(object initiator, object initiatorDescriptor,
            RuntimePort remoteInitiator, out List<RuntimeBlock> waitingForBlocks,
            ref bool blockRequestedReschedule)
        {
            waitingForBlocks = null;
            bool flag = false;
            // Without the state-changed port the queue is not drained at all, and the method
            // returns false.
            var stateChangedPort = GetPort(DaliObserverBlockType.StateChangedPort) as RuntimeEventOutPort;
            if (stateChangedPort != null)
                while (!_pendingStates.IsEmpty)
                {
                    DaliDeviceStateEventArgs dequeueResult;
                    if (_pendingStates.TryDequeue(out dequeueResult))
                    {
                        // The result is true once any event is dequeued, even when that event is
                        // then skipped because its name, state or details text is empty.
                        flag = true;
                        string deviceName;
                        string subState;
                        string state;
                        lock (_syncRoot)
                        {
                            // For a device target the name comes from the system model. For a
                            // group target the device must still be in _groupDevices, so a device
                            // removed from the group in the meantime yields an empty name and is
                            // skipped.
                            var systemDevice =
                                _target == DaliObserverBlockTarget.DaliDevice
                                    ? _systemModel.GetDevice(dequeueResult.DeviceId)
                                    : _groupDevices.FirstOrDefault(device =>
                                        device.ID == dequeueResult.DeviceId);
                            deviceName = systemDevice != null
                                ? systemDevice.Name
                                : string.Empty;
                            subState = GetEnumDescription(SubStateOf(dequeueResult));
                            state = dequeueResult.State.ToString();
                        }

                        // All three texts must be non-empty before anything is written or
                        // triggered.
                        if (!string.IsNullOrEmpty(deviceName) && !string.IsNullOrEmpty(state) &&
                            !string.IsNullOrEmpty(subState))
                        {
                            this.EA<string, string>(DevicesDomainModelBlockTypes.NamePort, deviceName);
                            this.EA<string, string>(DaliObserverBlockType.StatePort, state);
                            this.EA<string, string>(DaliObserverBlockType.DetailsPort, subState);
                            var stateKey = string.Concat(EHC.H(12351), deviceName, EHC.H(12351), state,
                                EHC.H(12351), subState, EHC.H(12351));
                            // Only a change against the last sent key fires the port. Example:
                            // states A, A, B, A from the same device fire three times, because the
                            // repeated A is dropped but the later A differs from B.
                            if (!stateKey.Equals(_lastStateKey))
                            {
                                _lastStateKey = stateKey;
                                stateChangedPort.Trigger();
                            }
                        }
                    }
                }

            return flag;
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            // Handlers are removed before _groupDevices is cleared. The group handler is detached
            // through a fresh lookup of layout and group, so that step is skipped if either no
            // longer exists.
            _daliManager.DeviceStateChanged -= OnDeviceStateChanged;
            _layoutModel.LayoutGroupsListChanged -= OnLayoutGroupsListChanged;
            if (_observedGroup != null)
            {
                UnsubscribeFromGroup(_observedGroup.Item1, _observedGroup.Item2);
                _observedGroup = null;
            }

            _groupDevices.Clear();
        }

        protected override void OnPropertyCreated(RuntimeBlockProperty property)
        {
            base.OnPropertyCreated(property);
            lock (_syncRoot)
            {
                // Each property replaces the whole filter tuple. The device-state property resets
                // Item2 to null, and the three sub-state properties keep Item1 and need
                // _stateFilter already set. A sub-state value therefore survives only if its
                // property is created after the device-state property.
                if (property.Descriptor == DaliObserverBlockType.DeviceStateProperty)
                {
                    _stateFilter = new Tuple<DaliDeviceStateEventArgs.DeviceStateType, object>(
                        ((SympholightCore.Workflow.Model.EnumRuntimeBlockProperty<DaliDeviceStateEventArgs.DeviceStateType>) property).Value, null);
                    return;
                }

                if (property.Descriptor == DaliObserverBlockType.ConnectionStateProperty)
                {
                    _stateFilter = new Tuple<DaliDeviceStateEventArgs.DeviceStateType, object>(_stateFilter.Item1,
                        ((SympholightCore.Workflow.Model.EnumRuntimeBlockProperty<DaliDeviceInfoStateEventArgs.DeviceStateConnectionType>) property).Value);
                    return;
                }

                if (property.Descriptor == DaliObserverBlockType.WarningStateProperty)
                {
                    _stateFilter = new Tuple<DaliDeviceStateEventArgs.DeviceStateType, object>(_stateFilter.Item1,
                        ((SympholightCore.Workflow.Model.EnumRuntimeBlockProperty<DaliDeviceWarningStateEventArgs.DeviceStateWarningType>) property).Value);
                    return;
                }

                if (property.Descriptor == DaliObserverBlockType.ErrorStateProperty)
                {
                    _stateFilter = new Tuple<DaliDeviceStateEventArgs.DeviceStateType, object>(_stateFilter.Item1,
                        ((SympholightCore.Workflow.Model.EnumRuntimeBlockProperty<DaliDeviceErrorStateEventArgs.DeviceStateErrorType>) property).Value);
                    return;
                }
            }
        }

        /// <summary>
        /// Attaches OnGroupItemsListChanged to the group found by layout id and group id; a missing
        /// layout or group makes the call do nothing.
        /// </summary>
        private void SubscribeToGroup(Guid layoutId, Guid groupId)
        {
            var layout = _layoutModel.GetLayout(layoutId);
            LayoutGroup layoutGroup;
            if (layout == null)
            {
                layoutGroup = null;
            }
            else
            {
                layoutGroup = layout.Groups.FirstOrDefault(group => group.ID == groupId);
            }

            var layoutGroup2 = layoutGroup;
            if (layoutGroup2 != null)
            {
                layoutGroup2.GroupItemsListChanged += OnGroupItemsListChanged;
            }
        }

        /// <summary>
        /// Mirror of SubscribeToGroup; detaching a handler that was never attached has no effect.
        /// </summary>
        private void UnsubscribeFromGroup(Guid layoutId, Guid groupId)
        {
            var layout = _layoutModel.GetLayout(layoutId);
            LayoutGroup layoutGroup;
            if (layout == null)
            {
                layoutGroup = null;
            }
            else
            {
                layoutGroup = layout.Groups.FirstOrDefault(group => group.ID == groupId);
            }

            var layoutGroup2 = layoutGroup;
            if (layoutGroup2 != null)
            {
                layoutGroup2.GroupItemsListChanged -= OnGroupItemsListChanged;
            }
        }

        private void OnLayoutGroupsListChanged(object sender, NotifyCollectionChangedEventArgs args)
        {
            // Only Remove notifications are handled. When the observed group is among the removed
            // items, its item-change handler is detached, while _observedGroup itself stays set.
            if (args.Action == NotifyCollectionChangedAction.Remove && _observedGroup != null)
            {
                var layoutGroup = args.OldItems.Cast<LayoutGroup>()
                    .FirstOrDefault(IsObservedGroup);
                if (layoutGroup != null)
                {
                    layoutGroup.GroupItemsListChanged -= OnGroupItemsListChanged;
                }
            }
        }

        private void OnGroupItemsListChanged(object sender, NotifyCollectionChangedEventArgs args)
        {
            // Reacts only for a group target, and only to the observed group, matched by group id
            // alone.
            if (_target == DaliObserverBlockTarget.DaliGroup)
            {
                var layoutGroup = sender as LayoutGroup;
                if (layoutGroup != null && _observedGroup != null && _observedGroup.Item2 == layoutGroup.ID)
                {
                    EA(DaliObserverBlockTarget.DaliGroup);
                }
            }
        }

        private void OnDeviceStateChanged(object sender, DaliDeviceStateEventArgs args)
        {
            // Events that arrive while the block is disabled are dropped, not queued for later.
            if (Enabled)
            {
                var flag = false;
                lock (_syncRoot)
                {
                    // A None filter accepts every event before any device or group check;
                    // otherwise the event's State must equal Item1.
                    if (_stateFilter.Item1 == DaliDeviceStateEventArgs.DeviceStateType.None)
                    {
                        flag = true;
                    }
                    else if (args.State == _stateFilter.Item1)
                    {
                        var isStateOk = false;
                        // The sub-state check passes when Item2 is None or equals the event's own
                        // sub-state. Example: filter (ErrorState, None) accepts every error event.
                        // Any state type outside these three cases leaves isStateOk false and
                        // rejects the event.
                        switch (_stateFilter.Item1)
                        {
                            case DaliDeviceStateEventArgs.DeviceStateType.InfoState:
                            {
                                var deviceStateConnectionType =
                                    (DaliDeviceInfoStateEventArgs.DeviceStateConnectionType) _stateFilter.Item2;
                                isStateOk = deviceStateConnectionType ==
                                            DaliDeviceInfoStateEventArgs.DeviceStateConnectionType.None ||
                                            deviceStateConnectionType ==
                                            (args as DaliDeviceInfoStateEventArgs).ConnectionState;
                                break;
                            }
                            case DaliDeviceStateEventArgs.DeviceStateType.WarningState:
                            {
                                var deviceStateWarningType =
                                    (DaliDeviceWarningStateEventArgs.DeviceStateWarningType) _stateFilter.Item2;
                                isStateOk = deviceStateWarningType ==
                                            DaliDeviceWarningStateEventArgs.DeviceStateWarningType.None ||
                                            deviceStateWarningType ==
                                            (args as DaliDeviceWarningStateEventArgs).WarningState;
                                break;
                            }
                            case DaliDeviceStateEventArgs.DeviceStateType.ErrorState:
                            {
                                var deviceStateErrorType =
                                    (DaliDeviceErrorStateEventArgs.DeviceStateErrorType) _stateFilter.Item2;
                                isStateOk = deviceStateErrorType ==
                                            DaliDeviceErrorStateEventArgs.DeviceStateErrorType.None ||
                                            deviceStateErrorType == (args as DaliDeviceErrorStateEventArgs).ErrorState;
                                break;
                            }
                        }

                        // A device target also needs the id to resolve in the system model to a
                        // DALI device; a group target needs a non-empty id that is present in
                        // _groupDevices.
                        if (_target == DaliObserverBlockTarget.DaliDevice
                            ? isStateOk && DaliTypes.IsDaliDevice(_systemModel.GetDevice(args.DeviceId))
                            : isStateOk && _groupDevices.FirstOrDefault(device =>
                                args.DeviceId != Guid.Empty && device.ID == args.DeviceId) != null)
                        {
                            flag = true;
                        }
                    }
                }

                if (flag)
                {
                    // Queueing happens outside the lock. ScheduleBlock asks the owner to run the
                    // block later, and RunInternal then consumes the queue.
                    _pendingStates.Enqueue(args);
                    Owner.ScheduleBlock(this);
                }
            }
        }

        /// <summary>
        /// Returns the text of the enum member's first DescriptionAttribute, otherwise the value's
        /// ToString text, and null for a null value. A value whose text names no single field also
        /// falls back to that text.
        /// </summary>
        private static string GetEnumDescription(Enum value)
        {
            var text = (value != null) ? value.ToString() : null;
            if (!string.IsNullOrEmpty(text))
            {
                var field = value.GetType().GetField(text);
                var descriptionAttributes =
                    (field != null)
                        ? field.GetCustomAttributes(typeof(DescriptionAttribute), false) as DescriptionAttribute[]
                        : null;
                if (descriptionAttributes != null && descriptionAttributes.Length != 0)
                {
                    return descriptionAttributes[0].Description;
                }
            }

            return text;
        }

        /// <summary>
        /// Compares group ids only, so a group with the same id in another layout also matches;
        /// _observedGroup must be non-null when this is called.
        /// </summary>
        private bool IsObservedGroup(LayoutGroup group)
        {
            return group.ID == _observedGroup.Item2;
        }
    }
}
