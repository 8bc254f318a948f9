/*
 * Watches DALI device state changes and reports matching ones to the workflow through output ports
 * and a trigger. The DALI manager raises events on its own thread; OnDeviceStateEvent filters each
 * one against the observed state, sub-state and target, queues the match and asks the owner to
 * schedule the block. RunInternal later drains the queue, resolves each device's name, writes
 * name, state and sub-state to string ports, and fires the trigger only when that triple differs
 * from the last one written. The filter tuple, target type and device set are shared between the
 * two threads under one lock. Layout group list events keep a watched group's handler attached or
 * detached.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using Torverex.Sympholight.Workflow.Model;
using Torverex.Devices.Arrangement;
using Torverex.Devices.Contracts.Internal.Configuration;
using Torverex.Devices.Interfaces.Dali;
using SympholightCore.DaliSL;
using SympholightCore.Workflow.Engine;
using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.DataTypes;
using SympholightCore.Workflow.Model.Descriptors;
using SympholightCore.Workflow.Blocks.Dali.Model;
using System.Collections.Specialized;
using System.Linq;
using SympholightCore.Workflow.Blocks.Data;
using SympholightCore.Workflow.Engine.RuntimeDataTypes;
using Torverex.Devices.Contracts.Internal.Configuration.Attributes;
using Torverex.Modbus.Contracts.Internal.Engine;
using System.ComponentModel;
using System.Reflection;

namespace SympholightCore.Workflow.Blocks.Dali
{
    /// <summary>
    /// A block that observes Dali device(s) states changes and fires a trigger when the conditions are met.
    /// </summary>
    internal sealed partial class DaliObserver : RuntimeBlock
    {
        #region Fields
        private readonly ExternalDaliManager m_DaliManager;
        private readonly LayoutModel m_layoutModel;
        private readonly ISystemModel m_systemModel;
        /// <summary>
        /// Hands events from the DALI manager's thread to the workflow run without holding the lock
        /// across the handoff.
        /// </summary>
        private readonly ConcurrentQueue<DaliDeviceStateEventArgs> m_daliStateQueue = new ConcurrentQueue<DaliDeviceStateEventArgs>();

        /// <summary>
        /// Name, state and sub-state joined by newlines; starts empty so the first complete event
        /// always fires the trigger.
        /// </summary>
        private string m_lastValuesWritten;

        /// <summary>
        /// Guards the filter tuple, target type and device set, which both the event thread and the
        /// workflow run read.
        /// </summary>
        private readonly object m_locker = new object();

        /// <summary>
        /// Devices that count as observed when the target is not a single DALI device; membership
        /// is matched by device ID.
        /// </summary>
        private readonly HashSet<ISystemDevice> m_finalDevices = new HashSet<ISystemDevice>();
        /// <summary>
        /// Item1 is the state type filter, Item2 the boxed sub-state filter for that state; None in
        /// either place means no filtering at that level.
        /// </summary>
        private Tuple<DaliDeviceStateEventArgs.DeviceStateType, object> m_observedStateType;


        private DaliObserverBlockTarget m_observedTargetType;

        /// <summary>
        /// Layout id and layout group id of the group whose item list is being watched; null when
        /// none is registered.
        /// </summary>
        private Tuple<Guid, Guid> m_layoutLayoutGroupIDs;
        #endregion

        #region Constructors

        public DaliObserver(RuntimeWorkflowModel owner, INotifyInitialized initializeDelegate, IBlockType realBlockType, Guid blockId, object metaDataDescriptor, WorkflowScheduleModes scheduleMode, Guid instanceId, ExternalDaliManager daliManager, LayoutModel layoutModel, ISystemModel systemModel, string workflowId = null)
            : base(owner, initializeDelegate, realBlockType, blockId, metaDataDescriptor, scheduleMode, instanceId, workflowId)
        {
            m_DaliManager = daliManager;
            m_layoutModel = layoutModel;
            m_systemModel = systemModel;
            // Starting from an empty string means the first written triple never equals it, so the
            // first complete event fires the trigger.
            m_lastValuesWritten = string.Empty;

            // These subscriptions are removed again in OnDestroy.
            m_layoutModel.LayoutGroupsListChanged += OnLayoutGroupsListChanged;
            daliManager.DeviceStateChanged += OnDeviceStateEvent;
        }

        #endregion


        protected override bool RunInternal(object initiator, object initiatorDescriptor, RuntimePort remoteInitiator, out List<RuntimeBlock> waitingForBlocks, ref bool blockRequestedReschedule)
        {
            waitingForBlocks = null;
            // Returns false when nothing was dequeued; the comment below explains why any dequeued
            // event keeps it true.
            var signaled = false;

            // Make sure we have ports that we can write to!
            if (!(this.GetPort(DaliObserverBlock.PropertyDaliTriggerOut) is RuntimeEventPort trigger))
            {
                // Without a trigger port the queue is left untouched, so events wait for a later
                // run.
                return signaled;
            }

            // Start by looking into queue:
            while (!m_daliStateQueue.IsEmpty)
            {
                // IsEmpty and TryDequeue are separate calls, so TryDequeue can still fail; the
                // loop then re-checks IsEmpty.
                if (m_daliStateQueue.TryDequeue(out var stateEventArgument))
                {
                    signaled = true; // once we get a signal the block should stay active to keep fetching more Dali events.


                    string name;
                    string subStateTypeString;
                    string stateType;

                    lock (m_locker)
                    {
                        // A single-device target resolves names through the system model; any
                        // other target only finds devices in the observed set, and unknown devices
                        // give an empty name.
                        var deviceModel = m_observedTargetType == DaliObserverBlockTarget.DaliDevice
                            ? m_systemModel.GetDevice(stateEventArgument.DeviceId)
                            : m_finalDevices.FirstOrDefault(q => q.ID == stateEventArgument.DeviceId);

                        name = deviceModel?.Name ?? string.Empty;
                        // A sub-state enum with a Description attribute reports that text instead
                        // of the member name.
                        subStateTypeString = GetEnumDescription(stateEventArgument.SubState);
                        stateType = stateEventArgument.State.ToString();
                    }


                    // An event with no resolvable name or sub-state is consumed without writing
                    // ports or firing the trigger.
                    if (!string.IsNullOrEmpty(name) && !string.IsNullOrEmpty(stateType) && !string.IsNullOrEmpty(subStateTypeString))
                    {
                        WriteToOutputPort(DaliObserverBlock.PortName, name);
                        WriteToOutputPort(DaliObserverBlock.PortStateType, stateType);
                        WriteToOutputPort(DaliObserverBlock.PortSubState, subStateTypeString);
                        var newState = $"{Environment.NewLine}{name}{Environment.NewLine}{stateType}{Environment.NewLine}{subStateTypeString}{Environment.NewLine}";
                        // Two identical events in a row write the same ports twice, but only the
                        // first fires the trigger.
                        if (!newState.Equals(m_lastValuesWritten))
                        {
                            // The values changed since last iteration - signal trigger!
                            m_lastValuesWritten = newState;
                            trigger.RecordValue();
                        }
                    }
                }
            }

            return signaled;
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();

            // Stops new events from arriving before the device set is cleared.
            m_DaliManager.DeviceStateChanged -= OnDeviceStateEvent;
            m_layoutModel.LayoutGroupsListChanged -= OnLayoutGroupsListChanged;

            if (m_layoutLayoutGroupIDs != null)
            {
                // Reads the cached ids before nulling them, since Unregister needs both to find
                // the group.
                Unregister(m_layoutLayoutGroupIDs.Item1, m_layoutLayoutGroupIDs.Item2); // Unregister from listening to list changes
                m_layoutLayoutGroupIDs = null; // Just to be clean cached id's.
            }

            m_finalDevices.Clear();
        }

        protected override void OnPropertyCreated(RuntimeBlockProperty property)
        {
            base.OnPropertyCreated(property);
            lock (m_locker)
            {
                // Depends on the state type property being created before the sub-state
                // properties, which read Item1 from the existing tuple.
                if (ReferenceEquals(property.Descriptor, DaliObserverBlock.PropertyDaliStateType))
                {
                    m_observedStateType = new Tuple<DaliDeviceStateEventArgs.DeviceStateType, object>(((RuntimeEnumProperty<DaliDeviceStateEventArgs.DeviceStateType>)property).Value, null);
                }
                else if (ReferenceEquals(property.Descriptor, DaliObserverBlock.PropertyDaliInfoStateType))
                {
                    // Each sub-state branch keeps Item1 and replaces Item2 with its own enum
                    // value.
                    m_observedStateType = new Tuple<DaliDeviceStateEventArgs.DeviceStateType, object>(m_observedStateType.Item1, ((RuntimeEnumProperty<DaliDeviceInfoStateEventArgs.DeviceStateConnectionType>)property).Value);
                }
                else if (ReferenceEquals(property.Descriptor, DaliObserverBlock.PropertyDaliWarningStateType))
                {
                    m_observedStateType = new Tuple<DaliDeviceStateEventArgs.DeviceStateType, object>(m_observedStateType.Item1, ((RuntimeEnumProperty<DaliDeviceWarningStateEventArgs.DeviceStateWarningType>)property).Value);
                }
                else if (ReferenceEquals(property.Descriptor, DaliObserverBlock.PropertyDaliErrorStateType))
                {
                    m_observedStateType = new Tuple<DaliDeviceStateEventArgs.DeviceStateType, object>(m_observedStateType.Item1, ((RuntimeEnumProperty<DaliDeviceErrorStateEventArgs.DeviceStateErrorType>)property).Value);
                }
            }
        }

        #region Layout change signaling

        /// <summary>
        /// Finds the group by layout id, then group id; a missing layout or group attaches nothing.
        /// </summary>
        private void Register(Guid layout, Guid layoutGroup)
        {
            var currentLayout = m_layoutModel.GetLayout(layout);
            var currentGroup = currentLayout?.Groups.FirstOrDefault(d => d.ID == layoutGroup);
            if (currentGroup != null)
            {
                currentGroup.GroupItemsListChanged += OnGroupItemsListChanged;
            }
        }

        /// <summary>
        /// Mirror of Register; finding nothing removes nothing.
        /// </summary>
        private void Unregister(Guid layout, Guid layoutGroup)
        {
            var currentLayout = m_layoutModel.GetLayout(layout);
            var currentGroup = currentLayout?.Groups.FirstOrDefault(d => d.ID == layoutGroup);
            if (currentGroup != null)
            {
                currentGroup.GroupItemsListChanged -= OnGroupItemsListChanged;
            }
        }

        /// <summary>
        /// Invoked when the list of <see cref="Layout"/> groups changes
        /// </summary>
        private void OnLayoutGroupsListChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Only removals matter here; additions, moves and replaces are ignored.
            if (e.Action == NotifyCollectionChangedAction.Remove)
            {
                if (m_layoutLayoutGroupIDs != null) // something is registered
                {
                    // Among the removed groups, picks the one whose ID matches the cached group
                    // id.
                    var removedGroup = e.OldItems.Cast<LayoutGroup>().FirstOrDefault(OnOldItemContainLaoutGroupID);
                    if (removedGroup != null)
                    {
                        removedGroup.GroupItemsListChanged -= OnGroupItemsListChanged;
                    }
                }
            }
        }

        /// <summary>
        /// Invoked when a <see cref="LayoutGroup" /> list changes
        /// </summary>
        private void OnGroupItemsListChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Check if we have valid target type and layout group id and if so get groups and cached value
            if (m_observedTargetType == DaliObserverBlockTarget.DaliGroup && sender is LayoutGroup group && m_layoutLayoutGroupIDs != null // something is registered
                && m_layoutLayoutGroupIDs.Item2 == group.ID)
            {
                // Reacts only when the target is a group and the changed group is the registered
                // one.
                OnLayoutGroupsListChanged(DaliObserverBlockTarget.DaliGroup);
            }
        }
        #endregion

        #region Recieve events
        /// <summary> 
        /// Handle device state events. 
        /// </summary> 
        private void OnDeviceStateEvent(object sender, DaliDeviceStateEventArgs stateEvent)
        {
            // A disabled block drops events outright; nothing is queued for later.
            if (!Enabled)
            {
                return;
            }
            var canEnqueue = false;
            lock (m_locker)
            {
                // State type None means no filtering at all: every state change from any device is
                // queued.
                if (m_observedStateType.Item1 == DaliDeviceStateEventArgs.DeviceStateType.None)
                {
                    canEnqueue = true; // all state changes
                }
                else if (stateEvent.State == m_observedStateType.Item1)
                {
                    var checkSubState = false;
                    // Sub-state None accepts every sub-state of the chosen state. A matching state
                    // type other than info, warning or error leaves checkSubState false, so it is
                    // never queued.
                    switch (m_observedStateType.Item1)
                    {
                        case DaliDeviceStateEventArgs.DeviceStateType.InfoState:
                            var conType = (DaliDeviceInfoStateEventArgs.DeviceStateConnectionType)m_observedStateType.Item2;
                            checkSubState = conType == DaliDeviceInfoStateEventArgs.DeviceStateConnectionType.None || conType == ((DaliDeviceInfoStateEventArgs)stateEvent).ConnectionState;
                            break;
                        case DaliDeviceStateEventArgs.DeviceStateType.WarningState:
                            var warType = (DaliDeviceWarningStateEventArgs.DeviceStateWarningType)m_observedStateType.Item2;
                            checkSubState = warType == DaliDeviceWarningStateEventArgs.DeviceStateWarningType.None || warType == ((DaliDeviceWarningStateEventArgs)stateEvent).WarningState;
                            break;
                        case DaliDeviceStateEventArgs.DeviceStateType.ErrorState:
                            var errType = (DaliDeviceErrorStateEventArgs.DeviceStateErrorType)m_observedStateType.Item2;
                            checkSubState = errType == DaliDeviceErrorStateEventArgs.DeviceStateErrorType.None || errType == ((DaliDeviceErrorStateEventArgs)stateEvent).ErrorState;
                            break;
                    }

                    // A device target accepts any device the system model recognises as DALI; any
                    // other target accepts only devices in the observed set.
                    if (m_observedTargetType == DaliObserverBlockTarget.DaliDevice)
                    {
                        if (checkSubState && DaliTypes.IsDaliDevice(m_systemModel.GetDevice(stateEvent.DeviceId)))
                        {
                            canEnqueue = true;
                        }
                    }
                    else
                    {
                        // Events carrying Guid.Empty as device id never match the observed set.
                        if (checkSubState && m_finalDevices.FirstOrDefault(d => stateEvent.DeviceId != Guid.Empty && d.ID == stateEvent.DeviceId) != null)
                        {
                            canEnqueue = true;
                        }
                    }
                }
            }

            if (canEnqueue)
            {
                // Scheduling asks the workflow to run RunInternal, which drains this queue.
                m_daliStateQueue.Enqueue(stateEvent);
                Owner.ScheduleBlock(this);
            }
        }
        #endregion

        #region Helper methods

        /// <summary>
        /// Returns the first Description attribute's text, or the member name when there is none; a
        /// null enum returns null.
        /// </summary>
        private static string GetEnumDescription(Enum e)
        {
            var name = e?.ToString();
            if (!string.IsNullOrEmpty(name))
            {
                var field = e?.GetType().GetField(name);
                if (field?.GetCustomAttributes(typeof(DescriptionAttribute), false) is DescriptionAttribute[] attributes)
                {
                    if (attributes.Length > 0)
                    {
                        return attributes[0].Description;
                    }
                }
            }
            return name;
        }

        /// <summary>
        /// Matches the cached group id; only called after OnLayoutGroupsListChanged has checked the
        /// cache is not null.
        /// </summary>
        private bool OnOldItemContainLaoutGroupID(LayoutGroup d) => d.ID == m_layoutLayoutGroupIDs.Item2;




        #endregion
    }
}
