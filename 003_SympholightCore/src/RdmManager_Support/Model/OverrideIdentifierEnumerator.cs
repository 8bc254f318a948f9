/*
 * Keeps a live list of the RDM identifiers of the discovered fixtures and sub-devices whose DMX
 * start address equals the start address of a layout item in one layout group, on the controller
 * ports that item is wired to. It first maps each layout item to the controllers and DMX output
 * ports its slave interface is connected to, then builds a reverse index from controller and port
 * back to layout item ids, and then walks the RDM runtime model's fixtures on those ports. Events
 * from the system model, the RDM runtime model and the group's item list either patch the
 * identifier list directly or restart a one-shot 1.5 second timer whose expiry rebuilds
 * everything. The mapping, the reverse index, the identifier list and the timer are each guarded
 * by locking on the object itself, because event handlers and the timer callback can run on
 * different threads. Dispose stops the timer, clears the list and unsubscribes every handler that
 * Attach added.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Timers;
using Torverex.Base.Collections;
using Torverex.Base.Utils;
using Torverex.Devices.Arrangement;
using Torverex.Devices.Configuration;
using Torverex.Devices.Interfaces.Dmx.Topology;
using Torverex.Devices.Rdm.Model;
using Torverex.Devices.Rdm.Model.RunTimeModel;
using Torverex.Devices.Rdm.Enum;
using Torverex.Contracts.Internal.Rdm.Enum;
using Torverex.Devices.Contracts.Internal.Interfaces.Rdm;
using Torverex.Devices.Contracts.Internal.Configuration;
using Timer = System.Timers.Timer;

namespace RdmManager_Support.Model
{
    /// <summary>
    /// Tracks the RDM identifiers of the fixtures patched to the items of a layout group.
    /// </summary>
    internal sealed class OverrideIdentifierEnumerator : IDisposable
    {
        private readonly SystemModel systemModel;
        private readonly RdmModelManager rdmModelManager;
        /// <summary>
        /// Layout item id to the controllers and output ports its device's DMX slave interface is
        /// wired to; an item whose slave is not connected still gets an entry, with an empty
        /// collection.
        /// </summary>
        private readonly Dictionary<Guid, ICollection<DmxOutputMapping>> mapping = new Dictionary<Guid, ICollection<DmxOutputMapping>>();
        /// <summary>
        /// Controller id, then port, then the set of layout item ids wired to that port; built from
        /// mapping so events that name only a controller and port can be traced back to group
        /// items.
        /// </summary>
        private readonly Dictionary<Guid, Dictionary<uint, HashSet<Guid>>> reverseMapping = new Dictionary<Guid, Dictionary<uint, HashSet<Guid>>>();
        private readonly ReadOnlyObservableCollection<RdmIdentifier> identifiersReadonly;
        private readonly ObservableRangeCollection<RdmIdentifier> identifiers = new ObservableRangeCollection<RdmIdentifier>();
        private readonly LayoutGroup group;
        /// <summary>
        /// One-shot debounce timer (AutoReset is set to false in the constructor); PollMapping
        /// restarts it and its expiry calls RebuildMapping.
        /// </summary>
        private readonly Timer pollTimer = new Timer();
        private bool disposed;

        public OverrideIdentifierEnumerator(LayoutGroup layoutGroup, SystemModel systemModel, RdmModelManager rdmModelManager)
        {
            if (layoutGroup == null)
            {
                throw new ArgumentNullException(nameof(layoutGroup));
            }
            if (systemModel == null)
            {
                throw new ArgumentNullException(nameof(systemModel));
            }
            if (rdmModelManager == null)
            {
                throw new ArgumentNullException(nameof(rdmModelManager));
            }

            // The read-only wrapper is created once over identifiers, so consumers observe the
            // live list but can only change it through this class.
            this.identifiersReadonly = new ReadOnlyObservableCollection<RdmIdentifier>(this.identifiers);
            this.systemModel = systemModel;
            this.rdmModelManager = rdmModelManager;
            // With AutoReset off, each PollMapping arms at most one rebuild instead of a repeating
            // one.
            this.pollTimer.AutoReset = false;
            this.pollTimer.Elapsed += this.OnPollTimerElapsed;
            this.group = layoutGroup;
            // Attach only subscribes to events; it builds no mapping, so Identifiers stays empty
            // until RebuildMapping is called or an event leads to an update.
            this.Attach();
        }

        public void Dispose()
        {
            // A second Dispose call returns here, so handlers are never detached twice.
            if (this.disposed)
            {
                return;
            }

            this.disposed = true;
            // The timer is disposed first so a pending debounced rebuild is stopped before the
            // list is cleared and the handlers are removed.
            this.pollTimer.Dispose();
            lock (this.identifiers)
            {
                this.identifiers.Clear();
            }

            this.Detach();
        }

        public ReadOnlyObservableCollection<RdmIdentifier> Identifiers
        {
            get
            {
                return this.identifiersReadonly;
            }
        }

        public LayoutGroup CurrentGroup
        {
            get
            {
                return this.group;
            }
        }

        /// <summary>
        /// Full rebuild for the whole group, also run when the poll timer expires. The order
        /// matters: mapping is swapped under its lock first, the reverse index is then built from
        /// the new mapping, and only then are identifiers recomputed, since UpdateIdentifiers reads
        /// mapping.
        /// </summary>
        public void RebuildMapping()
        {
            var newMapping = GenerateMapping(this.CurrentGroup);
            if (newMapping != null)
            {
                lock (this.mapping)
                {
                    this.mapping.Clear();
                    this.mapping.AddRange(newMapping);
                }

                this.RebuildReverseMapping(newMapping);
                this.UpdateIdentifiers();
            }
        }

        /// <summary>
        /// Inverts a mapping into reverseMapping. Example: item A wired to controller C ports {1,
        /// 2} and item B wired to C port {2} give C -&gt; {1: {A}, 2: {A, B}}. Items with an empty
        /// output collection add nothing.
        /// </summary>
        private void RebuildReverseMapping(Dictionary<Guid, ICollection<DmxOutputMapping>> newMapping)
        {
            lock (this.reverseMapping)
            {
                this.reverseMapping.Clear();
                foreach (var pair in newMapping)
                {
                    var elementId = pair.Key;
                    foreach (var device in pair.Value)
                    {
                        Dictionary<uint, HashSet<Guid>> portMapping;
                        if (!this.reverseMapping.TryGetValue(device.Controller, out portMapping))
                        {
                            portMapping = new Dictionary<uint, HashSet<Guid>>();
                            this.reverseMapping[device.Controller] = portMapping;
                        }

                        foreach (uint port in device.Ports)
                        {
                            if (!portMapping.ContainsKey(port))
                            {
                                portMapping[port] = new HashSet<Guid>();
                            }

                            portMapping[port].Add(elementId);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// group.Items holds indexes into layout.Elements; elements at those indexes that are not
        /// LayoutItem instances are skipped, and each remaining item is mapped through its device.
        /// </summary>
        private static Dictionary<Guid, ICollection<DmxOutputMapping>> GenerateMapping(LayoutGroup group)
        {
            if (group == null)
            {
                throw new ArgumentNullException(nameof(group));
            }

            var newMapping = new Dictionary<Guid, ICollection<DmxOutputMapping>>();
            Layout layout = group.Layout;

            foreach (int index in group.Items)
            {
                var layoutItem = layout.Elements[index] as LayoutItem;
                if (layoutItem != null)
                {
                    ICollection<DmxOutputMapping> devices = GenerateMapping(layoutItem.Device);
                    if (devices != null)
                    {
                        newMapping[layoutItem.Id] = devices;
                    }
                }
            }

            return newMapping;
        }

        /// <summary>
        /// Same mapping as for a whole group, but for an explicit list of items; used when items
        /// are added so only the new ones have to be resolved.
        /// </summary>
        private static Dictionary<Guid, ICollection<DmxOutputMapping>> GenerateMapping(
            ICollection<LayoutItem> items)
        {
            if (items == null)
            {
                throw new ArgumentNullException(nameof(items));
            }

            var result = new Dictionary<Guid, ICollection<DmxOutputMapping>>();
            foreach (LayoutItem item in items)
            {
                ICollection<DmxOutputMapping> devices = GenerateMapping(item.Device);
                if (devices != null)
                {
                    result[item.Id] = devices;
                }
            }

            return result;
        }

        /// <summary>
        /// Finds the device's sole DMX slave interface, follows its bus to every interface in the
        /// master role, and keeps a master only when that master's own bus lists this slave in its
        /// slave role. Each kept master contributes its DMX output index, grouped by the master's
        /// device ID. Example: a slave on a bus driven by output 2 of controller X gives one entry
        /// (X, {2}). No slave interface, or no connected master, gives an empty list.
        /// </summary>
        private static ICollection<DmxOutputMapping> GenerateMapping(ISystemDevice device)
        {
            if (device == null)
            {
                throw new ArgumentNullException(nameof(device));
            }

            var mapping = new Dictionary<Guid, HashSet<uint>>();
            BusInterface slave = device.FindSoleInterface(DmxSlaveBusInterface.Type) as BusInterface;
            if (slave != null)
            {
                IEnumerable<BusInterface> masterInterfaces = slave.BusConnection?.Bus
                    ?.GetRole(DmxBus.MasterRole)?.Devices.OfType<BusInterface>();

                if (masterInterfaces != null)
                {
                    foreach (BusInterface master in masterInterfaces)
                    {
                        BusRole slaveRole = master?.BusConnection?.Bus?.GetRole(DmxBus.SlaveRole) as BusRole;

                        if (slaveRole != null && slaveRole.Devices.Contains(slave))
                        {
                            var output = master.GetDmxOutputIndex();
                            // A negative output index means the master has no usable DMX output,
                            // so it is left out.
                            if (output >= 0)
                            {
                                var controller = master.Device.ID;
                                if (!mapping.ContainsKey(controller))
                                {
                                    mapping[controller] = new HashSet<uint>();
                                }

                                mapping[controller].Add((uint)output);
                            }
                        }
                    }
                }
            }

            // One DmxOutputMapping per controller; the per-controller HashSet already collapses a
            // port reported twice.
            var result = new List<DmxOutputMapping>(mapping.Keys.Count);
            foreach (Guid controller in mapping.Keys)
            {
                var dmx = new DmxOutputMapping(controller, mapping[controller]);
                result.Add(dmx);
            }

            return result;
        }

        /// <summary>
        /// Identifiers for one layout item: looks up its outputs in mapping, reads its start
        /// address, and collects every fixture or sub-device on those controller ports whose RDM
        /// start address is equal. Example: an item at address 17 on a port with fixtures at 1 and
        /// 17 yields only the fixture at 17. An item missing from mapping yields an empty set.
        /// </summary>
        private static IEnumerable<RdmIdentifier> GenerateIdentifiers(
            Dictionary<Guid, ICollection<DmxOutputMapping>> mapping,
            LayoutItem device,
            IRdmRunTimeModel rdmRuntimeModel)
        {
            if (mapping == null)
            {
                throw new ArgumentNullException(nameof(mapping));
            }

            if (device == null)
            {
                throw new ArgumentNullException(nameof(device));
            }

            if (rdmRuntimeModel == null)
            {
                throw new ArgumentNullException(nameof(rdmRuntimeModel));
            }

            var result = new HashSet<RdmIdentifier>();
            ICollection<DmxOutputMapping> dmx;
            if (mapping.TryGetValue(device.Id, out dmx))
            {
                ushort targetAddress = GetDmxStartAddress(device);
                // An address of 0 means the item has no readable start address, so nothing is
                // matched for it.
                if (targetAddress >= 1)
                {
                    // Go over all (0, 1 or more) outputs that this device is connected to.
                    // Note: for the majority of typical prototypes there will be
                    // a 1:0 or a 1:1 mapping.
                    foreach (var output in dmx)
                    {
                        // Go over each DMX port. We must explicitly find the port(s)
                        // because the driver will see all discovered fixtures on
                        // the device even though they're not all patched to
                        // given port.
                        foreach (uint port in output.Ports)
                        {
                            // Find the port model object within the RDM model.
                            var id = new RdmModelElementId(
                                output.Controller, RdmModelElementTarget.Port)
                            {
                                PortId = port
                            };

                            // Null when the runtime model has not discovered this port yet; the
                            // port then contributes nothing until the topology Added handler
                            // schedules a new poll.
                            var port2 = rdmRuntimeModel.GetTopologyElement(id);
                            if (port2 != null)
                            {
                                // Go over all *discovered* fixtures within the current port.
                                foreach (var fixture in port2.ReadOnlyChildrenCollection.Values)
                                {
                                    // If this fixture falls within the layout item's
                                    // patch set, then it should be controlled by
                                    // this layout item.
                                    if (GetDmxStartAddress(fixture) == targetAddress)
                                    {
                                        // Elements whose id cannot be turned into a fixture
                                        // identifier are skipped.
                                        var identifier = fixture.RdmModelElementId.ToFixtureIdentifier();
                                        if (identifier != null)
                                        {
                                            result.Add(identifier.Value);
                                        }
                                    }

                                    // Sub-devices are checked on their own address, whether or not
                                    // their parent fixture matched.
                                    foreach (var subDevice in fixture.ReadOnlyChildrenCollection.Values)
                                    {
                                        if (GetDmxStartAddress(subDevice) == targetAddress)
                                        {
                                            var identifier = subDevice.RdmModelElementId.ToFixtureIdentifier();
                                            if (identifier != null)
                                            {
                                                result.Add(identifier.Value);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Reads the RDM start address attribute of a topology element; 0 when the attribute is
        /// absent or not of type ushort.
        /// </summary>
        private static ushort GetDmxStartAddress(RdmTopologyElement element)
        {
            if (element == null)
            {
                throw new ArgumentNullException(nameof(element));
            }

            ushort result = 0;

            var startIdModel = element.GetAttribute("Torverex.Plugins.Rdm.FixtureType.DmxStartAddress", "Torverex.Contracts.Internal.Devices.Rdm") as RdmAttribute<ushort>;
            if (startIdModel != null)
            {
                result = startIdModel.Value;
            }

            return result;
        }

        /// <summary>
        /// Start address configured on the layout item's device, read from its sole DMX slave
        /// interface.
        /// </summary>
        private static ushort GetDmxStartAddress(LayoutItem layoutItem)
        {
            if (layoutItem == null)
            {
                throw new ArgumentNullException(nameof(layoutItem));
            }

            return GetDmxStartAddress(layoutItem.Device.FindSoleInterface(DmxSlaveBusInterface.Type) as BusInterface);
        }

        /// <summary>
        /// 0 for a null interface or one that is not a DMX slave, so callers can treat 0 as no
        /// address.
        /// </summary>
        private static ushort GetDmxStartAddress(BusInterface busInterface)
        {
            ushort result = 0;
            if (busInterface != null && busInterface.Type == DmxSlaveBusInterface.Type)
            {
                result = (ushort)busInterface.GetAttributeValue(DmxSlaveBusInterface.AttributeStartAddress);
            }

            return result;
        }

        /// <summary>
        /// Union of the per-item identifiers over the group's items, so a fixture matched by
        /// several items is listed once; a null group yields an empty set.
        /// </summary>
        private static ICollection<RdmIdentifier> GenerateIdentifiers(
            Dictionary<Guid, ICollection<DmxOutputMapping>> mapping,
            LayoutGroup group,
            IRdmRunTimeModel rdmRuntimeModel)
        {
            var hashSet = new HashSet<RdmIdentifier>();
            if (group != null)
            {
                Layout layout = group.Layout;
                foreach (int index in group.Items)
                {
                    var item = layout.Elements[index] as LayoutItem;
                    if (item != null)
                    {
                        hashSet.UnionWith(GenerateIdentifiers(mapping, item, rdmRuntimeModel));
                    }
                }
            }

            return hashSet;
        }

        /// <summary>
        /// Runs on a timer thread once the debounce interval passes without a new PollMapping call.
        /// </summary>
        private void OnPollTimerElapsed(object sender, ElapsedEventArgs e)
        {
            this.RebuildMapping();
        }

        /// <summary>
        /// Only DMX start address changes are handled. A Changed event whose controller and port
        /// are indexed and whose new address equals a group item's address adds the identifier at
        /// once, with no full rescan. A Changed event that does not match leaves the list as it is
        /// and schedules nothing, Added is ignored, and every other event type schedules a poll.
        /// </summary>
        private void OnRunTimeModelRdmAttributeChanged(object sender, RdmModelAttributeChangedEventArgs e)
        {
            var attribute = e.ModelElement as RdmAttribute<ushort>;
            if (attribute != null && attribute.Identifier == "Torverex.Plugins.Rdm.FixtureType.DmxStartAddress")
            {
                // Note!
                // We presume that the target controller will always produce this
                // event. Querying the target address will cause a request to
                // the outside world heavily flooding the I/O Service.
                var modifiedStartId = attribute.Value;
                // The event's element id carries the controller and port used for the reverse
                // index lookup.
                RdmModelElementId modelElementId = e.ModelElementId;
                RdmIdentifier? fix = modelElementId.ToFixtureIdentifier();
                if (fix != null)
                {
                    // Filter through start id events that don't target
                    // the device hosting this layout group.
                    switch (e.EventType)
                    {
                        case RdmModelEventType.Changed:
                            {
                                lock (this.reverseMapping)
                                {
                                    Dictionary<uint, HashSet<Guid>> inner;
                                    HashSet<Guid> elements;
                                    if (this.reverseMapping.TryGetValue(modelElementId.ControllerGuid, out inner) &&
                                        modelElementId.PortId.HasValue &&
                                        inner.TryGetValue(modelElementId.PortId.Value, out elements) &&
                                        this.AffectsLayoutGroupMembers(modifiedStartId, elements))
                                    {
                                        lock (this.identifiers)
                                        {
                                            // The duplicate check keeps the list free of repeats,
                                            // since the same fixture can report several Changed
                                            // events.
                                            if (!this.identifiers.Contains((RdmIdentifier)fix))
                                            {
                                                this.identifiers.Add((RdmIdentifier)fix);
                                            }
                                        }

                                        return;
                                    }
                                    // Falls out of the switch without polling.
                                    break;
                                }
                            }
                        case RdmModelEventType.Added:
                            break;
                        default:
                            this.PollMapping();

                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Only Added events are handled; each branch schedules a poll only when the new element
        /// can affect this group.
        /// </summary>
        private void OnRunTimeModelTopologyElementChanged(object sender, RdmModelTopologyElementChangedEventArgs e)
        {
            if (e.EventType == RdmModelEventType.Added)
            {
                switch (e.ModelElementId.TargetModelElement)
                {
                    case RdmModelElementTarget.Controller:
                        // Controller was added to model, so if some of our targets
                        // is out there already and got filtered out because the
                        // controller wasn't there - we'd better be looking for it now.
                        lock (this.reverseMapping)
                        {
                            // A controller that appears in the reverse index is wired to a group
                            // item, so its fixtures may now be reachable.
                            if (this.reverseMapping.ContainsKey(e.ModelElementId.ControllerGuid))
                            {
                                this.PollMapping();
                            }
                        }

                        break;
                    case RdmModelElementTarget.Port:
                        // Same for the port.
                        lock (this.reverseMapping)
                        {
                            Dictionary<uint, HashSet<Guid>> outer;
                            if (this.reverseMapping.TryGetValue(e.ModelElementId.ControllerGuid, out outer))
                            {
                                // Both the controller and this port must be wired to a group item
                                // before a poll is worth it.
                                if (e.ModelElementId.PortId.HasValue && outer.ContainsKey(e.ModelElementId.PortId.Value))
                                {
                                    this.PollMapping();
                                }
                            }
                        }

                        break;
                    case RdmModelElementTarget.Fixture:
                        {
                            RdmIdentifier? id = e.ModelElementId.ToFixtureIdentifier(); //Aus modelElementId wird fixture extrahiert 
                            if (id != null)
                            {
                                bool removed;
                                lock (this.identifiers)
                                {
                                    // If an identifier already in the list is added again, it is
                                    // removed and a poll is scheduled so the rebuild decides again
                                    // whether it still matches; a fixture not in the list causes
                                    // nothing here.
                                    removed = this.identifiers.Remove((RdmIdentifier)id);
                                }

                                if (removed)
                                {
                                    this.PollMapping();
                                }
                            }
                        }

                        break;
                }
            }
        }

        /// <summary>
        /// Only DMX bus changes matter. A slave whose device is an element of the group's layout,
        /// or a master whose device is an indexed controller, schedules a poll.
        /// DeviceUsedByCurrentGroup looks at the whole layout, not only at the group's items.
        /// </summary>
        private void OnDeviceDisconnected(object sender, BusRoleEventArgs e)
        {
            BusInterface busInterface = e.BusInterface as BusInterface;
            BusRole busRole = e.BusRole as BusRole;
            if (busRole.Bus != null && busRole.Bus.Type == DmxBus.Type)
            {
                if (busInterface.Type == DmxSlaveBusInterface.Type)
                {
                    if (this.DeviceUsedByCurrentGroup(busInterface.Device))
                    {
                        this.PollMapping();
                    }
                }
                else if (busInterface.Type == DmxMasterBusInterface.Type)
                {
                    lock (this.reverseMapping)
                    {
                        if (this.reverseMapping.ContainsKey(busInterface.Device.ID))
                        {
                            this.PollMapping();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// A slave is checked directly against the layout. A newly connected master cannot be in
        /// the reverse index yet, so its bus's slave role is scanned instead, and the first slave
        /// belonging to the layout schedules one poll and ends the scan.
        /// </summary>
        private void OnDeviceConnected(object sender, BusRoleEventArgs e)
        {
            BusInterface busInterface = e.BusInterface as BusInterface;
            BusRole busRole = e.BusRole as BusRole;
            if (busRole.Bus != null && busRole.Bus.Type == DmxBus.Type)
            {
                if (busInterface.Type == DmxSlaveBusInterface.Type)
                {
                    if (this.DeviceUsedByCurrentGroup(busInterface.Device))
                    {
                        this.PollMapping();
                    }

                    return;
                }
                if (busInterface.Type == DmxMasterBusInterface.Type)
                {
                    IEnumerable<BusInterface> devices =
                        busInterface.BusConnection?.Bus?.GetRole(DmxBus.SlaveRole)?.Devices.OfType<BusInterface>();

                    if (devices != null)
                    {
                        foreach (BusInterface busInterface2 in devices)
                        {
                            if (this.DeviceUsedByCurrentGroup(busInterface2.Device))
                            {
                                this.PollMapping();
                                return;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Only a start address change on a DMX slave interface whose device is in the layout
        /// schedules a poll; the pattern match supplies the interface for the device check.
        /// </summary>
        private void OnAttributeChanged(object sender, AttributeEventArgs e)
        {
            AttributeAccessorBase attribute = e.Attribute as AttributeAccessorBase;
            if (attribute.Owner.Type == DmxSlaveBusInterface.Type &&
                attribute.Descriptor == DmxSlaveBusInterface.AttributeStartAddress &&
                attribute.Owner is BusInterface busInterface && this.DeviceUsedByCurrentGroup(busInterface.Device))
            {
                this.PollMapping();
            }
        }

        /// <summary>
        /// NewItems and OldItems hold layout element indexes, not items. Add maps only the new
        /// items and merges them in, Remove drops their entries, Replace and Move are ignored, and
        /// Reset or any other action falls through to a full rebuild.
        /// </summary>
        private void OnGroupChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    {
                        var newItems = new List<LayoutItem>(e.NewItems.Count);
                        foreach (int index in e.NewItems)
                        {
                            var item = this.CurrentGroup.Layout.Elements[index] as LayoutItem;
                            if (item != null)
                            {
                                newItems.Add(item);
                            }
                        }

                        var newDevices = GenerateMapping(newItems);
                        if (newDevices != null && newDevices.Count > 0)
                        {
                            lock (this.mapping)
                            {
                                this.mapping.AddRange(newDevices);
                            }

                            // The reverse index is rebuilt from the whole mapping while mapping
                            // stays locked, so it cannot change during the iteration; locks are
                            // always taken as mapping, then reverseMapping.
                            lock (this.mapping)
                            {
                                this.RebuildReverseMapping(this.mapping);
                            }

                            this.UpdateIdentifiers();
                        }

                        return;
                    }
                case NotifyCollectionChangedAction.Remove:
                    {
                        var flag = false;
                        foreach (int index in e.OldItems)
                        {
                            var oldItem = this.CurrentGroup.Layout.Elements[index] as LayoutItem;
                            if (oldItem != null)
                            {
                                lock (this.mapping)
                                {
                                    flag |= this.mapping.Remove(oldItem.Id);
                                }
                            }
                        }

                        // The reverse index and identifiers are recomputed only when at least one
                        // removed item actually had a mapping entry.
                        if (flag)
                        {
                            lock (this.mapping)
                            {
                                this.RebuildReverseMapping(this.mapping);
                            }

                            this.UpdateIdentifiers();
                        }

                        return;
                    }
                case NotifyCollectionChangedAction.Replace:
                case NotifyCollectionChangedAction.Move:
                    return;
            }

            //Reset Action:
            lock (this.mapping)
            {
                this.mapping.Clear();
                Dictionary<Guid, ICollection<DmxOutputMapping>> dynamicMapping = GenerateMapping(this.CurrentGroup);
                if (dynamicMapping != null)
                {
                    this.mapping.AddRange(dynamicMapping);
                    this.RebuildReverseMapping(this.mapping);
                }
            }

            this.UpdateIdentifiers();
        }

        /// <summary>
        /// One controller plus the set of its DMX output ports that a layout item's slave is wired
        /// to.
        /// </summary>
        private sealed class DmxOutputMapping
        {
            public readonly Guid Controller;
            public readonly ICollection<uint> Ports;

            public DmxOutputMapping(Guid controller, ICollection<uint> ports)
            {
                this.Controller = controller;
                this.Ports = ports;
            }
        }

        /// <summary>
        /// Disabling and re-enabling restarts the countdown, so a burst of events results in one
        /// rebuild 1500 ms after the last one. Example: calls at 0 ms and 1000 ms give a single
        /// rebuild at about 2500 ms.
        /// </summary>
        private void PollMapping()
        {
            // Update polling interval to spawn:
            lock (this.pollTimer)
            {
                this.pollTimer.Enabled = false;
                this.pollTimer.Interval = 1500;
                this.pollTimer.Enabled = true;
            }
        }

        /// <summary>
        /// True when the device's ID resolves to an element of the group's layout; false for a null
        /// device.
        /// </summary>
        private bool DeviceUsedByCurrentGroup(ISystemDevice device)
        {
            return device != null && this.CurrentGroup.Layout.GetElementByGuid(device.ID) != null;
        }

        /// <summary>
        /// Identifiers are computed while mapping is locked and then swapped into the list in one
        /// ReplaceRange call under the identifiers lock, so the list is never cleared and refilled
        /// in separate steps.
        /// </summary>
        private void UpdateIdentifiers()
        {
            ICollection<RdmIdentifier> ids;
            lock (this.mapping)
            {
                ids = GenerateIdentifiers(this.mapping, this.CurrentGroup, this.rdmModelManager.RunTimeModel);
            }

            if (ids != null)
            {
                lock (this.identifiers)
                {
                    this.identifiers.ReplaceRange(ids);
                }
            }
        }

        /// <summary>
        /// Subscriptions are matched one to one by Detach; adding a handler here without removing
        /// it there would keep this object attached after Dispose.
        /// </summary>
        private void Attach()
        {
            this.systemModel.DeviceConnected += this.OnDeviceConnected;
            this.systemModel.DeviceDisconnected += this.OnDeviceDisconnected;
            this.systemModel.AttributeChanged += this.OnAttributeChanged;
            this.rdmModelManager.RunTimeModel.TopologyElementChanged += this.OnRunTimeModelTopologyElementChanged;
            this.rdmModelManager.RunTimeModel.RdmAttributeChanged += this.OnRunTimeModelRdmAttributeChanged;
            this.CurrentGroup.GroupItemsListChanged += this.OnGroupChanged;
        }

        private void Detach()
        {
            this.systemModel.DeviceConnected -= this.OnDeviceConnected;
            this.systemModel.DeviceDisconnected -= this.OnDeviceDisconnected;
            this.systemModel.AttributeChanged -= this.OnAttributeChanged;
            this.rdmModelManager.RunTimeModel.TopologyElementChanged -= this.OnRunTimeModelTopologyElementChanged;
            this.rdmModelManager.RunTimeModel.RdmAttributeChanged -= this.OnRunTimeModelRdmAttributeChanged;
            this.CurrentGroup.GroupItemsListChanged -= this.OnGroupChanged;
        }

        /// <summary>
        /// True when the address is nonzero and at least one of the given layout item ids resolves
        /// to a LayoutItem whose slave start address equals it. Example: address 17 with items at 1
        /// and 17 returns true at the second item; address 0 always returns false.
        /// </summary>
        private bool AffectsLayoutGroupMembers(ushort address, ICollection<Guid> resolvedLayoutItems)
        {
            if (address > 0)
            {
                foreach (Guid layoutElementId in resolvedLayoutItems)
                {
                    var item = this.CurrentGroup.Layout.GetElementByGuid(layoutElementId) as LayoutItem;
                    if (item != null && GetDmxStartAddress(item) == address)
                    {
                        return true;
                    }
                }
            }

            return false;
        }
    }
}
