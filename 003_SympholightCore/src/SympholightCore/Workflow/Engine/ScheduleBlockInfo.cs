/*
 * Tracks one runtime block's scheduling state and mirrors its ports as SchedulePortInfo entries
 * keyed by port identifier. The constructor fills the port map from the block's current ports. It
 * then follows the block's PortsChanged event to add, remove or replace entries. A refresh request
 * from any port entry, and any change to the port set, is raised again as this object's own
 * NeedsScheduleRefresh, with the block info as sender. A schedule instance written through
 * StaticScheduleInstance is pushed to the block and kept as the master-set instance. Port entries
 * compare that instance when deciding whether a connection needs synchronisation. Dispose detaches
 * from the block and disposes every port entry.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using log4net;
using SympholightCore.Cooperation.Management;
using SympholightCore.Workflow.Model;

namespace SympholightCore.Workflow.Engine
{
    /// <summary>
    /// Helper class, to store block informations which we need for scheduling. 
    /// </summary>
    public class ScheduleBlockInfo : IDisposable
    {
        /// <summary>
        /// Keyed by RuntimePort.Identifier. An identifier that is already present makes
        /// Dictionary.Add throw, both while filling the map in the constructor and when ports are
        /// added later.
        /// </summary>
        private readonly Dictionary<string, SchedulePortInfo> _ports = new Dictionary<string, SchedulePortInfo>();

        private readonly CooperationManager _cooperationManager;
        private Guid _scheduleInstance;
        /// <summary>
        /// Holds the last value passed through the StaticScheduleInstance setter. ResetSchedule
        /// leaves it untouched, so it outlives a reset while _scheduleInstance goes back to
        /// Guid.Empty.
        /// </summary>
        private Guid _masterSetScheduleInstance;
        private readonly Guid _id;
        /// <summary>
        /// Read-only wrapper over _ports rather than a copy, so Ports shows later adds and removes.
        /// </summary>
        private readonly ReadOnlyDictionary<string, SchedulePortInfo> _reaonlyPorts;
        private readonly StaticWorkflowScheduleModel _owner;
        private bool _alreadyScheduled;
        private RuntimeBlock _block;

        private readonly WorkflowScheduleModes _scheduleMode;

        private readonly ILog _log = LogManager.GetLogger(typeof(ScheduleBlockInfo).Namespace);

        private readonly object _syncRoot = new object();

        public ScheduleBlockInfo(RuntimeBlock block, CooperationManager cooperationManager, StaticWorkflowScheduleModel model)
        {
            _owner = model;
            _cooperationManager = cooperationManager;
            // ThisBlock must be assigned before StaticScheduleInstance below, because the setter
            // logs ThisBlock.Id and writes back to ThisBlock.
            ThisBlock = block;
            _id = block.Id;
            // Only Dedicated blocks start with their own instance. For other modes Guid.Empty
            // equals the field's default, so the setter does nothing and AlreadyScheduled stays
            // false. For a Dedicated block with instance G, the setter marks it scheduled, records
            // G as master-set and writes G back to the block.
            StaticScheduleInstance = block.ScheduleMode == WorkflowScheduleModes.Dedicated ? block.ScheduleInstance : Guid.Empty;


            _scheduleMode = block.ScheduleMode;

            _reaonlyPorts = new ReadOnlyDictionary<string, SchedulePortInfo>(_ports);

            CreatePortsForBlock(block);

            // Subscribed only after the current ports are mirrored. Dispose removes this handler
            // again.
            block.PortsChanged += BlockPortsChanged;
        }

        public void Dispose()
        {
            foreach (KeyValuePair<string, SchedulePortInfo> portInfo in _ports)
            {
                portInfo.Value.NeedsScheduleRefresh -= PortNeedsScheduleRefresh;
                portInfo.Value.Dispose();
            }

            ThisBlock.PortsChanged -= BlockPortsChanged;

            ThisBlock = null;

            _ports.Clear();
        }

        public ReadOnlyDictionary<string, SchedulePortInfo> Ports
        {
            get { return _reaonlyPorts; }
        }

        public StaticWorkflowScheduleModel Owner
        {
            get { return _owner; }
        }

        public bool AlreadyScheduled
        {
            get { return _alreadyScheduled; }
            private set { _alreadyScheduled = value; }
        }


        public RuntimeBlock ThisBlock
        {
            get { return _block; }
            private set { _block = value; }
        }

        /// <summary>
        /// returns the schedule mode for this block
        /// </summary>
        public WorkflowScheduleModes ScheduleMode
        {
            get { return _scheduleMode; }
        }


        public Guid StaticScheduleInstance
        {
            get { return _scheduleInstance; }
            set
            {
                // Assigning the current value does nothing: AlreadyScheduled, the master-set
                // instance and the block keep their values. After ResetSchedule the field is
                // Guid.Empty, so assigning the earlier instance again passes this check and marks
                // the block scheduled once more.
                if (!value.Equals(_scheduleInstance))
                {
                    // The scheduled flag, both instance fields and the block write-back change
                    // together under the lock.
                    lock (_syncRoot)
                    {
                        AlreadyScheduled = true;
                        _masterSetScheduleInstance = value;
                        _scheduleInstance = value;
                        _log.Info(String.Format("New static schedulegroup for block [{0}] = {1}", ThisBlock.Id, _scheduleInstance));
                        ThisBlock.ScheduleInstance = value;
                    }
                }
            }
        }

        /// <summary>
        /// Read straight from the block, so it returns whatever the block holds, including values
        /// pushed by the StaticScheduleInstance setter.
        /// </summary>
        public Guid UserSetScheduleInstance
        {
            get { return ThisBlock.ScheduleInstance; }
        }

        public uint ConglomerateNumber { get; set; }

        public Guid Id
        {
            get { return _id; }
        }

        public event EventHandler NeedsScheduleRefresh;

        public Guid GetMasterSetScheduleInstance()
        {
            return _masterSetScheduleInstance;
        }

        /// <summary>
        /// Clears only the local instance and the scheduled flag. The block's ScheduleInstance and
        /// the master-set instance keep their values.
        /// </summary>
        public void ResetSchedule()
        {
            _scheduleInstance = Guid.Empty;
            AlreadyScheduled = false;
        }

        public bool GetPortInfoById(string id, out SchedulePortInfo portInfo)
        {
            return _ports.TryGetValue(id, out portInfo);
        }

        /// <summary>
        /// Each port entry compares this block's master-set instance with those of its connected
        /// blocks, so the result depends on the instances assigned at the time of the call.
        /// </summary>
        public void CalculateSyncronisationNeeded()
        {
            foreach (KeyValuePair<string, SchedulePortInfo> port in Ports)
            {
                port.Value.CalculateSynchonisationNeeded();
            }
        }

        private void BlockPortsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            bool invokeEvent = false;
            // Only Add, Remove and Replace are handled. Other collection actions leave the port
            // map as it is and raise no event.
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    {
                        for (int i = 0; i < e.NewItems.Count; i++)
                        {
                            RuntimePort runtimePort = e.NewItems[i] as RuntimePort;
                            // Items that are not a RuntimePort are skipped.
                            if (runtimePort != null)
                            {
                                SchedulePortInfo portInfo = new SchedulePortInfo(runtimePort,
                                                                                 _cooperationManager,
                                                                                 this);
                                portInfo.NeedsScheduleRefresh += PortNeedsScheduleRefresh;
                                _ports.Add(runtimePort.Identifier, portInfo);
                                invokeEvent = true;
                            }
                        }
                    }
                    break;
                case NotifyCollectionChangedAction.Remove:
                    {
                        for (int i = 0; i < e.OldItems.Count; i++)
                        {
                            RuntimePort runtimePort = e.OldItems[i] as RuntimePort;
                            SchedulePortInfo portInfo;
                            if (runtimePort != null && _ports.TryGetValue(runtimePort.Identifier, out portInfo))
                            {
                                portInfo.Dispose();
                                portInfo.NeedsScheduleRefresh -= PortNeedsScheduleRefresh;
                                _ports.Remove(runtimePort.Identifier);
                                invokeEvent = true;
                            }
                        }
                    }
                    break;
                case NotifyCollectionChangedAction.Replace:
                    {
                        // Replace pairs OldItems[i] with NewItems[i] by position. A pair is
                        // applied only when both items are RuntimePort and the old identifier is
                        // mapped. The new entry is keyed by the new port's identifier.
                        for (int i = 0; i < e.OldItems.Count; i++)
                        {
                            RuntimePort oldRuntimePort = e.OldItems[i] as RuntimePort;
                            RuntimePort newRuntimePort = e.NewItems[i] as RuntimePort;
                            SchedulePortInfo portInfo;

                            if (oldRuntimePort != null && newRuntimePort != null && _ports.TryGetValue(oldRuntimePort.Identifier, out portInfo))
                            {
                                portInfo.Dispose();
                                portInfo.NeedsScheduleRefresh -= PortNeedsScheduleRefresh;
                                _ports.Remove(oldRuntimePort.Identifier);

                                SchedulePortInfo newPortInfo = new SchedulePortInfo(newRuntimePort,
                                                                                    _cooperationManager,
                                                                                    this);
                                newPortInfo.NeedsScheduleRefresh += PortNeedsScheduleRefresh;
                                _ports.Add(newRuntimePort.Identifier, newPortInfo);
                                invokeEvent = true;
                            }
                        }
                    }
                    break;
            }

            // Raised at most once per collection event, however many ports changed, and not at all
            // when nothing matched.
            if (invokeEvent && NeedsScheduleRefresh != null)
            {
                NeedsScheduleRefresh(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Raises a port entry's refresh request again with this block info as sender, so listeners
        /// see the block rather than the port.
        /// </summary>
        private void PortNeedsScheduleRefresh(object sender, EventArgs e)
        {
            if (NeedsScheduleRefresh != null)
            {
                NeedsScheduleRefresh(this, EventArgs.Empty);
            }
        }

        private void CreatePortsForBlock(RuntimeBlock block)
        {
            for (int i = 0; i < block.Ports.Count; i++)
            {
                SchedulePortInfo portInfo = new SchedulePortInfo(block.Ports[i],
                                                                 _cooperationManager,
                                                                 this);
                portInfo.NeedsScheduleRefresh += PortNeedsScheduleRefresh;
                _ports.Add(block.Ports[i].Identifier, portInfo);
            }
        }
    }
}
