/*
 * Holds the scheduling view of one runtime port: its direction, whether it is a data port and its
 * mode, and the Ids of the blocks at the far end of each connection. The connected-block list is
 * built from the port's connections at construction. It is kept current through
 * ConnectionsChanged, after which NeedsScheduleRefresh is raised for the owning ScheduleBlockInfo
 * to pass on. CalculateSynchonisationNeeded looks each connected Id up through the owner's
 * StaticWorkflowScheduleModel and sets NeedsSync. NeedsSync is written through to the port's
 * NeedsCooperationSynchronization.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Torverex.Base.Utils;
using Torverex.Contracts.Internal.EventArgs;
using SympholightCore.Cooperation.Management;
using SympholightCore.Workflow.Model;

namespace SympholightCore.Workflow.Engine
{
    /// <summary>
    /// Helper class, to store port informations which we need for scheduling. 
    /// </summary>
    public class SchedulePortInfo : IDisposable
    {
        private readonly CooperationManager _cooperationManager;

        private readonly ScheduleBlockInfo _owner;

        private RuntimePort _port;

        private bool _needsSync;

        /// <summary>
        /// determines, if CalculateSynchonisationNeeded was already called
        /// </summary>
        private bool _calculateSynchonisationNeededWasCalled;

        /// <summary>
        /// May hold the same block Id more than once, one entry for each connection to that block.
        /// </summary>
        private readonly List<Guid> _connectedToBlockList = new List<Guid>();
        /// <summary>
        /// Read-only wrapper over the live list, so it shows later connection changes.
        /// </summary>
        private readonly ReadOnlyCollection<Guid> _connectedToBlockListSync;


        private readonly PortDirection _direction;


        private readonly bool _isDataPort;

        private readonly string _id;

        /// <summary>
        /// Only if IsDataPort=true, otherwise defaults to PortMode.Push
        /// </summary>
        private readonly PortMode _portMode;

        private readonly object _syncRoot = new object();
        private bool _deleted;

        public SchedulePortInfo(RuntimePort port, CooperationManager cooperationManager, ScheduleBlockInfo owner)
        {
            _calculateSynchonisationNeededWasCalled = false;

            _cooperationManager = cooperationManager;
            _port = port;
            _isDataPort = false;
            _id = port.Identifier;
            _owner = owner;
            _direction = port.PortDescriptor.Direction;
            RuntimeDataPort dataPort = port as RuntimeDataPort;
            if (dataPort != null)
            {
                _isDataPort = true;
                _portMode = dataPort.CurrentPortMode;
            }

            // Reads Direction, so _direction has to be assigned before this call.
            CreateConnectedToBlockList(port);

            _connectedToBlockListSync = _connectedToBlockList.AsReadOnly();

            port.ConnectionsChanged += PortConnectionsChanged;

            Deleted = false;
        }

        public void Dispose()
        {
            Deleted = true;

            _port.ConnectionsChanged -= PortConnectionsChanged;
            _port = null;
        }

        public ReadOnlyCollection<Guid> ConnectedToBlockList
        {
            get { return _connectedToBlockListSync; }
        }

        public PortDirection Direction
        {
            get { return _direction; }
        }

        public bool IsDataPort
        {
            get { return _isDataPort; }
        }

        public string ID
        {
            get { return _id; }
        }

        /// <summary>
        /// Only if IsDataPort=true, otherwise defaults to PortMode.Push
        /// </summary>
        public PortMode PortMode
        {
            get { return _portMode; }
        }

        public bool NeedsSync
        {
            get { return _needsSync; }
            set
            {
                // Only a real change takes the lock and is written through to the port's
                // NeedsCooperationSynchronization.
                if (_needsSync != value)
                {
                    lock (_syncRoot)
                    {
                        _needsSync = value;
                        _port.NeedsCooperationSynchronization = value;
                    }
                }
            }
        }

        public bool Deleted
        {
            get { return _deleted; }
            private set { _deleted = value; }
        }

        public event EventHandler NeedsScheduleRefresh;

        /// <summary>
        /// Calculates if this port needs synchronisation based on our connections.
        /// </summary>
        public void CalculateSynchonisationNeeded()
        {
            // Once a calculation has set NeedsSync to true, later calls return here and the flag
            // stays true. A false result is computed again on every call.
            if (_calculateSynchonisationNeededWasCalled && NeedsSync)
            {
                return;
            }

            bool needsSync = false;

            for (int i = 0; i < _connectedToBlockList.Count; i++)
            {
                ScheduleBlockInfo scheduleBlockInfo;

                // Connected blocks that the owning model does not know are ignored.
                if (!_owner.Owner.GetScheduleBlockInfoByID(_connectedToBlockList[i], out scheduleBlockInfo))
                {
                    continue;
                }

                // manual groups are already handled.
                if ((_owner.ScheduleMode != WorkflowScheduleModes.Dedicated) &&
                    (_owner.ScheduleMode != default(WorkflowScheduleModes)))
                {
                    continue;
                }

                // only out ports needs sync.
                if (_port.PortDescriptor.Direction != PortDirection.Out)
                {
                    continue;
                }

                // if we are in a different schedulegroup -> we need sync.
                if (scheduleBlockInfo.ScheduleMode == WorkflowScheduleModes.All || 
                    _owner.GetMasterSetScheduleInstance() != scheduleBlockInfo.GetMasterSetScheduleInstance())
                {
                    // Example: an Out port whose block has master-set instance A, connected to a
                    // block with instance B, gets true. If both blocks have A, it gets true only
                    // when the connected block's mode is All. One match is enough, hence the
                    // break.
                    needsSync = true;
                    break;
                }
            }

            // The owner-mode and direction checks do not depend on the loop index. So a port that
            // is not Out, or whose block mode is neither Dedicated nor the enum default, always
            // ends with false, as does a port with no connections.
            NeedsSync = needsSync;
            _calculateSynchonisationNeededWasCalled = true;
        }

        private void CreateConnectedToBlockList(RuntimePort port)
        {
            for (int i = 0; i < port.Connections.Count; i++)
            {
                // An In port records the block that owns each connection's OutPort. Any other
                // direction records the block that owns the InPort.
                _connectedToBlockList.Add((Direction == PortDirection.In) ? 
                    port.Connections[i].OutPort.Owner.Id : 
                    port.Connections[i].InPort.Owner.Id);
            }
        }

        private void PortConnectionsChanged(object sender, ListChangedEventArgs<RuntimeConnection> e)
        {
            // Only Add and Remove change the list, but NeedsScheduleRefresh is raised for every
            // action.
            switch (e.Action)
            {
                case ListAction.Add:
                    {
                        for (int i = 0; i < e.NewItems.Count; i++)
                        {
                            _connectedToBlockList.Add((Direction == PortDirection.In) ? 
                                e.NewItems[i].OutPort.Owner.Id : 
                                e.NewItems[i].InPort.Owner.Id);
                        }
                    }
                    break;
                case ListAction.Remove:
                    {
                        for (int i = 0; i < e.OldItems.Count; i++)
                        {
                            // List.Remove drops a single occurrence. With two connections to the
                            // same block, removing one leaves that Id listed once.
                            _connectedToBlockList.Remove((Direction == PortDirection.In) ?
                                e.OldItems[i].OutPort.Owner.Id :
                                e.OldItems[i].InPort.Owner.Id);
                        }                        
                    }
                    break;
            }

            if (NeedsScheduleRefresh != null)
            {
                NeedsScheduleRefresh(this, EventArgs.Empty);
            }
        }
    }
}
