using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Torverex.Base.Data;
using Torverex.Devices.Arrangement;
using Torverex.Devices.Contracts.Internal.Configuration;
using Torverex.Devices.Interfaces.Dmx.Topology;
using SympholightCore.ShowManagement.Persistence.WireModel;
using Torverex.Contracts.Internal.ShowManagement.Persistence;
using Torverex.Scripting.Compatibility;

namespace Sympholight.Editor.AddressMapping
{
    /// <summary>
    /// The wires between the devices of the show's layouts. A device has at most one wire leaving
    /// it and one wire coming in; wires that follow each other form a chain, which starts at a
    /// device no wire comes into. Changes are announced through <see cref="WiresChanged"/> and
    /// <see cref="ChainsChanged"/>, once per outermost <see cref="BeginUpdate"/>/<see cref="EndUpdate"/>.
    /// The show file keeps its chains and wires (the main window registers it as model, reader and writer).
    /// </summary>
    public sealed class WireModel : IEditableModel, IPersistentModelReader, IPersistentModelWriter
    {
        private readonly LayoutModel layoutModel;
        private readonly ISystemModel systemModel;
        private readonly ISettingsContainer settings;
        private readonly Dictionary<Guid, Wire> wiresBySource = new Dictionary<Guid, Wire>();
        private readonly Dictionary<Guid, Wire> wiresByTarget = new Dictionary<Guid, Wire>();
        private readonly Dictionary<Guid, Layout> layoutOfWire = new Dictionary<Guid, Layout>();
        private readonly List<IChain> chains = new List<IChain>();
        private Dictionary<Guid, List<Guid>> chainMembers = new Dictionary<Guid, List<Guid>>();
        private readonly List<Wire> pendingNewWires = new List<Wire>();
        private readonly List<Wire> pendingOldWires = new List<Wire>();
        private readonly Dictionary<Guid, SystemDeviceAccessor> accessors = new Dictionary<Guid, SystemDeviceAccessor>();
        private int updateCount;

        public WireModel(LayoutModel layoutModel, ISystemModel systemModel, ISettingsContainer settings)
        {
            this.layoutModel = layoutModel;
            this.systemModel = systemModel ?? throw new ArgumentNullException(nameof(systemModel));
            this.settings = settings;
            Chains = chains.AsReadOnly();
        }

        public event EventHandler<WireEventArgs> WiresChanged;

        public event EventHandler<ChainEventArgs> ChainsChanged;

        public ReadOnlyCollection<IChain> Chains { get; }

        private bool isDirty;

        public bool IsDirty
        {
            get { return isDirty; }
            set
            {
                if (isDirty != value)
                {
                    isDirty = value;
                    IsDirtyChanged?.Invoke(this, EventArgs.Empty);
                }
            }
        }

        public bool ModifiedDuringLoad { get; set; }

        public Sympholight.Wave3D.LayoutLayers.ILayoutLayerManager LayoutLayerManager { get; set; }

        public event EventHandler IsDirtyChanged;

        public void Reset()
        {
            Clear();
        }

        /// <summary>
        /// Removes every wire.
        /// </summary>
        public void Clear()
        {
            BeginUpdate();
            foreach (var wire in wiresBySource.Values.ToList())
            {
                RemoveWireCore(wire);
            }
            EndUpdate();
        }

        public Type GetEditableModelType() => typeof(WireModel);

        public Type GetPersistentModelType() => typeof(PersistentWireModel);

        /// <summary>
        /// Version 2, the one <see cref="PersistentWireModelUpdater1To2"/> carries older wire models to.
        /// </summary>
        public int GetPersistentModelVersion() => 2;

        public bool LoadFromPersistentModel(IPersistentModel persistentModel)
        {
            return UpdateFromPersistentModel(persistentModel);
        }

        public bool UpdateFromPersistentModel(IPersistentModel persistentModel)
        {
            var model = persistentModel as PersistentWireModel;
            if (model == null)
            {
                return false;
            }
            RecreatePersistentWires(model.Chains, model.Wires);
            return true;
        }

        public IPersistentModel SaveToPersistentModel()
        {
            return new PersistentWireModel
            {
                Version = GetPersistentModelVersion(),
                Chains = chains.Select(c => new PersistentChain { ID = c.ID, Layout = c.Layout?.ID ?? Guid.Empty, StartWire = c.StartWire?.ID ?? Guid.Empty }).ToList(),
                Wires = wiresBySource.Values.Select(w => new PersistentWire { ID = w.ID, Chain = w.ChainID, Source = w.SourceID, Target = w.TargetID }).ToList()
            };
        }

        public void BeginUpdate()
        {
            updateCount++;
        }

        /// <summary>
        /// Ends one <see cref="BeginUpdate"/>; an end without a begin only announces what is
        /// pending.
        /// </summary>
        public void EndUpdate()
        {
            if (updateCount > 0)
            {
                updateCount--;
            }

            if (updateCount == 0)
            {
                Announce();
            }
        }

        public Wire GetWireFromSource(Guid deviceId)
        {
            wiresBySource.TryGetValue(deviceId, out var wire);
            return wire;
        }

        public Wire GetWireFromTarget(Guid deviceId)
        {
            wiresByTarget.TryGetValue(deviceId, out var wire);
            return wire;
        }

        public IChain GetChain(Guid chainId)
        {
            return chains.FirstOrDefault(c => c.ID == chainId);
        }

        /// <summary>
        /// The address access of a device of the system model through its DMX input, or null when
        /// the device is unknown or has no DMX input; one per device, so what auto addressing
        /// prepares on it stays.
        /// </summary>
        public SystemDeviceAccessor GetSystemDeviceFromId(Guid deviceId)
        {
            var device = systemModel.GetDevice(deviceId);
            var dmxInput = device?.FindSoleInterface(DmxSlaveBusInterface.Type);
            if (dmxInput != null && (!accessors.TryGetValue(deviceId, out var accessor) || accessor.Device != device))
            {
                accessors[deviceId] = new DmxSlaveDeviceAccessor(device, dmxInput);
            }
            return dmxInput == null ? null : accessors[deviceId];
        }

        /// <summary>
        /// Wires the output of <paramref name="sourceId"/> to the input of <paramref name="targetId"/>
        /// in <paramref name="layout"/>, replacing the wire that left the source and the wire that came
        /// into the target.
        /// </summary>
        public Wire Connect(Guid sourceId, Guid targetId, Layout layout)
        {
            if (sourceId == targetId)
            {
                throw new ArgumentException("A device cannot be wired to itself.", nameof(targetId));
            }

            BeginUpdate();
            try
            {
                RemoveWireCore(GetWireFromSource(sourceId));
                RemoveWireCore(GetWireFromTarget(targetId));

                var wire = new Wire(Guid.NewGuid(), sourceId, targetId, GetSystemDeviceFromId(sourceId), GetSystemDeviceFromId(targetId));
                wiresBySource[sourceId] = wire;
                wiresByTarget[targetId] = wire;
                wire.Next = GetWireFromSource(targetId);
                var incoming = GetWireFromTarget(sourceId);
                if (incoming != null)
                {
                    incoming.Next = wire;
                }
                layoutOfWire[wire.ID] = layout;
                pendingNewWires.Add(wire);
                return wire;
            }
            finally
            {
                EndUpdate();
            }
        }

        public void RemoveWire(Wire wire)
        {
            BeginUpdate();
            RemoveWireCore(wire);
            EndUpdate();
        }

        /// <summary>
        /// Removes the wire coming into the device.
        /// </summary>
        public void ClearIncomingConnections(Guid deviceId)
        {
            RemoveWire(GetWireFromTarget(deviceId));
        }

        /// <summary>
        /// Removes the wires coming into and leaving the device.
        /// </summary>
        public void ClearAllWireConnections(Guid deviceId)
        {
            BeginUpdate();
            RemoveWireCore(GetWireFromTarget(deviceId));
            RemoveWireCore(GetWireFromSource(deviceId));
            EndUpdate();
        }

        /// <summary>
        /// Wires again what the persistent chains and wires describe, each wire in the layout of its
        /// chain.
        /// </summary>
        public void RecreatePersistentWires(IList<PersistentChain> persistentChains, IList<PersistentWire> persistentWires)
        {
            if (persistentWires == null)
            {
                return;
            }

            BeginUpdate();
            try
            {
                foreach (var persistentWire in persistentWires)
                {
                    var persistentChain = persistentChains?.FirstOrDefault(c => c.ID == persistentWire.Chain);
                    var layout = persistentChain == null ? null : layoutModel?.GetLayout(persistentChain.Layout);
                    Connect(persistentWire.Source, persistentWire.Target, layout);
                }
            }
            finally
            {
                EndUpdate();
            }
        }

        private void RemoveWireCore(Wire wire)
        {
            if (wire == null || !wiresBySource.TryGetValue(wire.SourceID, out var known) || known != wire)
            {
                return;
            }

            wiresBySource.Remove(wire.SourceID);
            wiresByTarget.Remove(wire.TargetID);
            var incoming = GetWireFromTarget(wire.SourceID);
            if (incoming != null)
            {
                incoming.Next = null;
            }
            layoutOfWire.Remove(wire.ID);
            if (!pendingNewWires.Remove(wire))
            {
                pendingOldWires.Add(wire);
            }
        }

        private void Announce()
        {
            if (pendingNewWires.Count == 0 && pendingOldWires.Count == 0)
            {
                return;
            }

            var newWires = pendingNewWires.ToList();
            var oldWires = pendingOldWires.ToList();
            pendingNewWires.Clear();
            pendingOldWires.Clear();

            IsDirty = true;
            var oldChains = chains.ToList();
            var oldMembers = chainMembers;
            RebuildChains();

            WiresChanged?.Invoke(this, new WireEventArgs(newWires, oldWires));

            var added = chains.Where(c => !oldMembers.ContainsKey(c.ID)).ToList();
            var removed = oldChains.Where(c => !chains.Contains(c)).ToList();
            var updated = chains.Where(c => oldMembers.TryGetValue(c.ID, out var members) && !members.SequenceEqual(WiresOf(c).Select(w => w.ID))).ToList();
            if (removed.Count > 0)
            {
                ChainsChanged?.Invoke(this, new ChainEventArgs(ChainAction.Removed, new List<IChain>(), removed));
            }
            if (added.Count > 0)
            {
                ChainsChanged?.Invoke(this, new ChainEventArgs(ChainAction.Added, added));
            }
            if (updated.Count > 0)
            {
                ChainsChanged?.Invoke(this, new ChainEventArgs(ChainAction.Updated, updated));
            }
        }

        /// <summary>
        /// Links each wire to the wire leaving its target and groups them into chains; a chain keeps
        /// its identity as long as it starts with the same wire.
        /// </summary>
        private void RebuildChains()
        {
            var previousByStart = chains.Cast<Chain>().Where(c => c.StartWire != null).ToDictionary(c => c.StartWire.ID);
            chains.Clear();
            foreach (var wire in wiresBySource.Values)
            {
                wire.Next = GetWireFromSource(wire.TargetID);
            }

            foreach (var start in wiresBySource.Values.Where(w => !wiresByTarget.ContainsKey(w.SourceID)).ToList())
            {
                if (!previousByStart.TryGetValue(start.ID, out var chain))
                {
                    layoutOfWire.TryGetValue(start.ID, out var layout);
                    chain = new Chain(Guid.NewGuid(), layout);
                    chain.StartWire = start;
                }

                chains.Add(chain);
                for (var wire = start; wire != null; wire = wire.Next)
                {
                    wire.Chain = chain;
                }
            }

            chainMembers = chains.ToDictionary(c => c.ID, c => WiresOf(c).Select(w => w.ID).ToList());
        }

        private static IEnumerable<Wire> WiresOf(IChain chain)
        {
            for (var wire = chain.StartWire; wire != null; wire = wire.Next)
            {
                yield return wire;
            }
        }
    }
}
