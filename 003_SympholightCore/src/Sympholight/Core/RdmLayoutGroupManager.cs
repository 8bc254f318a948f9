using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Timers;
using Torverex.Base.Collections;
using Torverex.Base.Utils;
using Torverex.Devices.Arrangement;
using Torverex.Devices.Contracts.Internal.Configuration;
using Torverex.Devices.Contracts.Internal.Configuration.Attributes;
using Torverex.Devices.Contracts.Internal.Interfaces.Rdm;
using Torverex.Devices.Interfaces.Dmx.Topology;
using Torverex.Devices.Rdm.Model;
using Torverex.Devices.Rdm.Model.RunTimeModel;
using Torverex.Devices.Contracts.Internal.Configuration.Descriptors;
using Torverex.Contracts.Internal.Rdm;
using Torverex.Contracts.Internal.Rdm.Enum;
using A;

namespace Sympholight.Core
{
	/// <summary>
	///     Helper class for mapping system model items to their respective RDM models.
	/// </summary>
	internal sealed class RdmLayoutGroupManager : IDisposable
	{
        /// <summary>
        /// This hellper class is used to check which DMX paths are effective for outputs / controllers.
        /// This is necessary, since there may be multiple DMX paths issuing from one device, e.g. when outputs
        /// are mapped multiple times to the same bus or to different buses.
        /// Not all those paths may be effectively used by the communication manager. However, the RDM model
        /// will always reflect _all_ available paths.
        /// </summary>
        private sealed class DmxPath
        {
            public readonly Guid ControllerId;
            public readonly ICollection<byte> Ports;

            public DmxPath
                (Guid controllerId, ICollection<byte> ports)
            {
                ControllerId = controllerId;
                Ports = ports;
            }
        }

		/// <summary>
		///     The model of the system.
		/// </summary>
		private readonly ISystemModel systemModel;

		/// <summary>
		/// The manager that mantains the RDM model
		/// </summary>
		private readonly RdmModelManager rdmModelManager;

		/// <summary>
		///     The dictionary that contains the system device guids as a key and the collection of rdm model id's as a value.
		/// </summary>
		private readonly Dictionary<Guid, ICollection<DmxPath>> itemPaths = new Dictionary<Guid, ICollection<DmxPath>>();

        /// <summary>
        /// Maps controller onto a dictionary of port indexes onto the device guids of the fixtures that mapped to it
        /// </summary>
        private readonly Dictionary<Guid, Dictionary<uint, HashSet<Guid>>> controllerPortMap = 
            new Dictionary<Guid, Dictionary<uint, HashSet<Guid>>>();

        /// <summary>
        /// Whether this instance has been disposed
        /// </summary>
        private bool disposed;
	
		/// <summary>
		///     The backing collection of the Identifiers property.
		/// </summary>
		private readonly ObservableRangeCollection<RdmIdentifier> identifiers = new ObservableRangeCollection<RdmIdentifier>();

		/// <summary>
		///     The read-only Identifiers property back field.
		/// </summary>
		private readonly ReadOnlyObservableCollection<RdmIdentifier> readOnlyIdentifiers;

        /// <summary>
        /// The group for which this instance is responsible
        /// </summary>
        private readonly LayoutGroup group;

		/// <summary>
		///     The group reconstruction timer field.
		/// </summary>
		private readonly Timer resetTimer = new Timer();

		/// <summary>
		///     Initializes a new instance of the <see cref="RdmLayoutGroupManager"/> class.
		/// </summary>
		/// <param name="group">The <see cref="LayoutGroup"/> to manage.</param>
		/// <param name="systemModel">The model of the system to manage.</param>
		/// <param name="rdmModelManager">The manager that maintains the RDM model.</param>
		/// <exception cref="ArgumentNullException">The <paramref name="group"/>, <paramref name="systemModel"/> or <paramref name="rdmModelManager"/> parameter is <b>null</b>.</exception>
		public RdmLayoutGroupManager(LayoutGroup group, ISystemModel systemModel, RdmModelManager rdmModelManager)
		{
			if (group == null)
				throw new ArgumentNullException(OPS.K(52721));
			if (systemModel == null)
				throw new ArgumentNullException(OPS.K(53005));
			if (rdmModelManager == null)
				throw new ArgumentNullException(OPS.K(53028));

			this.readOnlyIdentifiers = new ReadOnlyObservableCollection<RdmIdentifier>(this.identifiers);
			this.systemModel = systemModel;
			this.rdmModelManager = rdmModelManager;

			// create the single reset timer
			this.resetTimer.AutoReset = false;
			this.resetTimer.Elapsed += this.OnResetTimerElapsed;

            this.group = group;

            // hook the events
            this.HookEvents();
		}

        /// <summary>
        /// Gets the readonly observable collection of <see cref="RdmIdentifier"/>s for the managed layout group.
        /// </summary>
        public ReadOnlyObservableCollection<RdmIdentifier> Identifiers
        {
            get { return this.readOnlyIdentifiers; }
        }

        /// <summary>
        /// Gets the instance of <see cref="LayoutGroup"/> for which this instance was created.
        /// </summary>
        public LayoutGroup CurrentGroup
        {
            get { return this.group; }
        }

        /// <summary>
		///     Resets the group.
		/// </summary>
		public void Reset()
		{
            // MapGroup is built outside any lock, and itemPaths is then swapped under its lock.
            // The port map is rebuilt from the same snapshot before Remap reads itemPaths.
            Dictionary<Guid, ICollection<DmxPath>> mapping = MapGroup(this.CurrentGroup);
            if (mapping != null)
            {
                lock (this.itemPaths)
                {
                    this.itemPaths.Clear();
                    // AddRange after Clear leaves exactly the fresh mapping in place.
                    this.itemPaths.AddRange(mapping);
                }
                this.BuildPortMapping(mapping);
                this.Remap();
            }
		}

        /// <summary>
        /// Builds the port to controller mappping
        /// </summary>
        /// <param name="mapping">Internal layout item to DMX path map</param>
        private void BuildPortMapping(Dictionary<Guid, ICollection<DmxPath>> mapping)
        {
            lock (this.controllerPortMap)
            {
                // Fully rebuilt on every call. Incremental callers pass the whole itemPaths, not
                // only the changed items.
                this.controllerPortMap.Clear();
                foreach (KeyValuePair<Guid, ICollection<DmxPath>> keyValuePair in mapping)
                {
                    Guid key = keyValuePair.Key;
                    ICollection<DmxPath> value = keyValuePair.Value;
                    foreach (DmxPath modelOut in value)
                    {
                        Dictionary<uint, HashSet<Guid>> dict;
                        // try to get the dictionary belonging to this controller
                        if (!this.controllerPortMap.TryGetValue(modelOut.ControllerId, out dict))
                        {
                            // create the dictionary if it does not exist
                            dict = new Dictionary<uint, HashSet<Guid>>();
                            this.controllerPortMap[modelOut.ControllerId] = dict;
                        }
                        foreach (uint index in modelOut.Ports)
                        {
                            // fill in the port index
                            if (!dict.ContainsKey(index))
                            {
                                // create the hash set if it does not exist
                                dict[index] = new HashSet<Guid>();
                            }

                            // A port used by several items lists all of their ids, so removing one
                            // item still leaves the port mapped for the others.
                            dict[index].Add(key);
                        }
                    }
                }
            }
        }

        /// <summary>
		///     Maps a <see cref="LayoutGroup"/> to a dictionary of <see cref="ICollection{RdmModelIdentifier}"/> instances.
		/// </summary>
		/// <param name="group">The <see cref="LayoutGroup"/> to map to a dictionary of <see cref="RdmModelIdentifier"/> instances.</param>
		/// <returns>A dictionary of <see cref="ICollection{RdmModelIdentifier}"/> instances.</returns>
		/// <exception cref="ArgumentNullException">The <paramref name="group"/> parameter is <b>null</b>.</exception>
		private static Dictionary<Guid, ICollection<DmxPath>> MapGroup(LayoutGroup group)
		{
			if (group == null)
				throw new ArgumentNullException(OPS.K(52721));

			Layout layout = group.Layout;
			Dictionary<Guid, ICollection<DmxPath>> result = new Dictionary<Guid, ICollection<DmxPath>>();
			// Items are looked up by element index in the layout. Elements that are not
			// LayoutItems, such as nested groups, are skipped.
			foreach (int current in group.Items)
			{
                LayoutItem layoutItem = layout.Elements[current] as LayoutItem;
				if (layoutItem != null)
				{
					// MapDevice throws on a null Device, so a layout item without a device stops
					// the whole mapping.
					ICollection<DmxPath> value = RdmLayoutGroupManager.MapDevice(layoutItem.Device);
					if (value != null)
					{
						result[layoutItem.Id] = value;
					}
				}
			}
			return result;
		}

		/// <summary>
		///     Maps a collection of <see cref="LayoutItem"/> instances to a dictionary of <see cref="ICollection{RdmModelIdentifier}"/> instances.
		/// </summary>
		/// <param name="items">The collection of <see cref="LayoutItem"/> instances to map.</param>
		/// <returns>A dictionary of <see cref="ICollection{RdmModelIdentifier}"/> instances.</returns>
		/// <exception cref="ArgumentNullException">The <paramref name="items"/> parameter is <b>null</b>.</exception>
		private static Dictionary<Guid, ICollection<DmxPath>> MapItems(ICollection<LayoutItem> items)
		{
			if (items == null)
				throw new ArgumentNullException(OPS.K(52744));

			Dictionary<Guid, ICollection<DmxPath>> result = new Dictionary<Guid, ICollection<DmxPath>>();
			foreach (LayoutItem current in items)
			{
				ICollection<DmxPath> system;
				if ((system = RdmLayoutGroupManager.MapDevice(current.Device)) != null)
				{
					result[current.Id] = system;
				}
			}
			return result;
		}

		/// <summary>
		///     Maps a <see cref="ICollection{RdmModelIdentifier}"/> instance to a dictionary of <see cref="ICollection{RdmModelIdentifier}"/> instances.
		/// </summary>
		/// <param name="systemDevice">The <see cref="ISystemDevice"/> instance to map.</param>
		/// <returns>A dictionary of <see cref="ICollection{RdmModelIdentifier}"/> instances.</returns>
		/// <exception cref="ArgumentNullException">The <paramref name="systemDevice"/> parameter is <b>null</b>.</exception>
		private static ICollection<DmxPath> MapDevice(ISystemDevice systemDevice)
		{
			if (systemDevice == null)
				throw new ArgumentNullException(OPS.K(52767));

			Dictionary<Guid, HashSet<byte>> ports = new Dictionary<Guid, HashSet<byte>>();

		    IBusInterface busInterface = systemDevice.FindSoleInterface(DmxSlaveBusInterface.Type);
            if (busInterface != null)
			{

                // A device without a DMX slave interface, bus connection or master role still
                // returns an empty list, never null. MapGroup and MapItems therefore record it
                // with no paths rather than leaving it out.
                var bus = busInterface.BusConnection?.Bus;
                var dmxMasterRole = bus?.GetRole(DmxBus.MasterRole);
                if (dmxMasterRole != null)
				{
                    // we need to find all master devices so that we can enumerate over all existing paths
					foreach (IBusInterface masterInterface in dmxMasterRole.Devices)
                    {
                        var masterBus = masterInterface?.BusConnection?.Bus;
                        var masterSlaveRole = masterBus?.GetRole(DmxBus.SlaveRole);

						// A master counts only if this fixture's own slave interface is listed on
						// the master's bus. A master sharing the bus with a different slave gives
						// no path.
						if (masterSlaveRole != null && masterSlaveRole.Devices.Contains(busInterface))
						{
						    // find the output index
						    int outputIndex = masterInterface.GetDmxOutputIndex();
						    // Only indices 0 to 254 become paths, so the byte cast on the next
						    // lines cannot wrap. A negative index, meaning the output index is not
						    // found, drops this master silently.
						    if (outputIndex >= 0 && outputIndex < 255)
						    {
						        Guid key = masterInterface.Device.ID;
						        if (!ports.ContainsKey(key))
						        {
						            ports[key] = new HashSet<byte>();
						        }
						        ports[key].Add((byte) outputIndex);
						    }
						}
					}
				}
			}
			// One path per distinct master device, with every output index of that master that
			// reaches this fixture.
			List<DmxPath> list = new List<DmxPath>(ports.Keys.Count);
			foreach (Guid current in ports.Keys)
			{
				DmxPath path = new DmxPath(current, ports[current]);
				list.Add(path);
			}
			return list;
		}

        /// <summary>
        /// Maps layout items to RDM model device identifiers
        /// </summary>
        /// <param name="map">Internal device to model guid map</param>
        /// <param name="item">Layout item to map. Must not be null. Expected layout item to have either a controller (layout group mode) or an output (others)</param>
        /// <param name="rm">Model to search for output</param>
        /// <returns>RDM models taht match</returns>
        private static IEnumerable<RdmIdentifier> CollectItemIdentifiers
            (Dictionary<Guid, ICollection<DmxPath>> map, LayoutItem item, IRdmRunTimeModel rm)
        {
            if (map == null)
                throw new ArgumentNullException(OPS.K(52792));
			if (item == null)
				throw new ArgumentNullException(OPS.K(52849));
            if (rm == null)
                throw new ArgumentNullException(OPS.K(52870));

            HashSet<RdmIdentifier> hashSet = new HashSet<RdmIdentifier>();
            ICollection<DmxPath> outputs;
            if (map.TryGetValue(item.Id, out outputs))
            {
                ushort startAddress = GetStartAddress(item);
                // Start address 0 means no DMX slave interface or no address. Such an item
                // contributes no identifiers even when it has paths.
                if (startAddress >= 1)
                {
                    foreach (DmxPath modelOut in outputs)
                    {
                        foreach (byte port in modelOut.Ports)
                        {
                            // get either the controller or the output
                            RdmModelElementId id = new RdmModelElementId(modelOut.ControllerId, RdmModelElementTarget.Port)
                            {
                                PortId = port
                            };

                            RdmTopologyElement element = rm.GetTopologyElement(id);
                            if (element != null)
                            {
                                // enumerate over subdevices
                                foreach (RdmTopologyElement child in element.ReadOnlyChildrenCollection.Values)
                                {
                                    // Matching is by start address alone. Two fixtures on the same
                                    // port with the same address both match, and the HashSet keeps
                                    // each identifier only once.
                                    if (GetStartAddress(child) == startAddress)
                                    {
                                        RdmIdentifier? fixtureIdentifier = child.Id.ToFixtureIdentifier();
                                        if (fixtureIdentifier != null)
                                        {
                                            hashSet.Add(fixtureIdentifier.Value);
                                        }
                                    }

                                    //and to second _level_ of grand children
                                    foreach (RdmTopologyElement grand in child.ReadOnlyChildrenCollection.Values)
                                    {
                                        if (GetStartAddress(grand) == startAddress)
                                        {
                                            RdmIdentifier? fixtureIdentifier = grand.Id.ToFixtureIdentifier();
                                            if (fixtureIdentifier != null)
                                            {
                                                hashSet.Add(fixtureIdentifier.Value);
                                            }
                                        }
                                    }
                                } // eof child enumeration
                            }
                        }
                    }
                }
            }
            return hashSet;
        }

        private static ushort GetStartAddress(RdmTopologyElement element)
        {
            if (element == null)
                throw new ArgumentNullException(OPS.K(52901));

            ushort startAddress = 0;
            // The lookup names differ from the key checked in OnRdmAttributeChanged. A missing
            // attribute, or one that is not a ushort, reads as 0 and matches no item address.
            RdmAttribute<ushort> rdmAttribute = element.GetAttribute(OPS.K(52916), OPS.K(52937)) as RdmAttribute<ushort>;
            if (rdmAttribute != null)
            {
                startAddress = rdmAttribute.Value;
            }
            return startAddress;
        }

		/// <summary>
		///     Gets the mapped DMX channel for the specified <see cref="LayoutItem"/>.
		/// </summary>
		/// <param name="item">The <see cref="LayoutItem"/> to get the mapped DMX channel of.</param>
		/// <returns>The mapped DMX channel for the layout item.</returns>
		/// <exception cref="ArgumentNullException">The <paramref name="item"/> parameter is <b>null</b>.</exception>
		private static ushort GetStartAddress(LayoutItem item)
		{
			if (item == null)
				throw new ArgumentNullException(OPS.K(52849));

            IBusInterface busInterface = item.Device.FindSoleInterface(DmxSlaveBusInterface.Type);
            return RdmLayoutGroupManager.GetStartAddress(busInterface);
		}

		/// <summary>
		///     Gets the mapped DMX channel for the specified <see cref="IBusInterface"/> instance.
		/// </summary>
		/// <param name="busInterface">The <see cref="IBusInterface"/> instance to get the mapped DMX channel of.</param>
		/// <returns>The mapped DMX channel of the specified <see cref="IBusInterface"/> instance.</returns>
        private static ushort GetStartAddress(IBusInterface busInterface)
        {
            ushort startAddress = 0;
            if (busInterface != null && busInterface.Type == DmxSlaveBusInterface.Type)
            {
                // The attribute value is cast straight to ushort. A value that is not numeric
                // throws here.
                startAddress = (ushort) busInterface.GetAttributeValue(DmxSlaveBusInterface.AttributeStartAddress);
            }
            return startAddress;
        }

        /// <summary>
        /// Collects all <see cref="RdmIdentifier"/>s under the <see cref="LayoutItem"/>s of the given <see cref="LayoutItem"/>
        /// </summary>
        /// <param name="map">Internal guid to system device mapping</param>
        /// <param name="groupOrContainer">Group or container which sub items will be rendered</param>
        /// <param name="rm">Run-time model to look for elements</param>
        /// <returns>Collection of RDM identifiers</returns>
        private static ICollection<RdmIdentifier> CollectGroupIdentifiers
            (Dictionary<Guid, ICollection<DmxPath>> map, LayoutGroup groupOrContainer, IRdmRunTimeModel rm)
        {
            // A HashSet merges the same fixture reached through several items or paths into one
            // entry.
            HashSet<RdmIdentifier> idColl = new HashSet<RdmIdentifier>();
            if (groupOrContainer != null)
            {
                Layout layout = groupOrContainer.Layout;
				foreach (int current in groupOrContainer.Items)
				{
                    LayoutItem layoutItem = layout.Elements[current] as LayoutItem;
					if (layoutItem != null)
					{
                        idColl.UnionWith(RdmLayoutGroupManager.CollectItemIdentifiers(map, layoutItem, rm));
					}
				}
            }
            return idColl;
        }

		/// <summary>
		///     Restarts the reset timer.
		/// </summary>
		private void RestartResetTimer()
		{
			// Each call pushes the rebuild back by a full 1500 ms. A burst of events therefore
			// causes one Reset call, 1500 ms after the last event in the burst.
			lock (this.resetTimer)
			{
				this.resetTimer.Enabled = false;
                // 1500.0 is in milliseconds. AutoReset is off, so the timer fires once per
                // restart.
                this.resetTimer.Interval = 1500.0;
				this.resetTimer.Enabled = true;
			}
		}

        private bool IsInLayout(ISystemDevice device)
        {
            // A device counts as in the layout by its GUID. It does not need to be in this group,
            // so devices in other groups also trigger rebuilds.
            return device != null && this.CurrentGroup.Layout.GetElementByGuid(device.ID) != null;
        }

		/// <summary>
		///     Remaps the <see cref="Identifiers"/> collection.
		/// </summary>
		private void Remap()
		{
            ICollection<RdmIdentifier> c;
			lock (this.itemPaths)
			{
				// Run under the itemPaths lock so a concurrent group change cannot alter the map
				// while it is being enumerated.
				c = RdmLayoutGroupManager.CollectGroupIdentifiers(this.itemPaths, this.CurrentGroup, this.rdmModelManager.RunTimeModel);
			}
            if (c != null)
            {
                lock (this.identifiers)
                {
                    // ReplaceRange swaps the whole contents in one call, under the same lock used
                    // by the single Add and Remove calls.
                    this.identifiers.ReplaceRange(c);
                }
            }
		}

		/// <summary>
		///     Hooks all respective events
		/// </summary>
		private void HookEvents()
		{
            //Hook system model events
		    systemModel.DeviceConnected += OnDeviceConnected;
		    systemModel.DeviceDisconnected += OnDeviceDisconnected;
		    systemModel.AttributeChanged += OnAttributeChanged;

            // Hook run-time model events
            this.rdmModelManager.RunTimeModel.TopologyElementChanged += OnTopologyElementChanged;
		    this.rdmModelManager.RunTimeModel.RdmAttributeChanged += OnRdmAttributeChanged;

			//hook group events
			this.CurrentGroup.GroupItemsListChanged += OnGroupItemsListChanged;
			
		}

        /// <summary>
        /// Unhooks all events
        /// </summary>
        private void UnhookEvents()
        {
            //Unhook system model events
            systemModel.DeviceConnected -= OnDeviceConnected;
            systemModel.DeviceDisconnected -= OnDeviceDisconnected;
            systemModel.AttributeChanged -= OnAttributeChanged;

            // Unhook run-time model events
            this.rdmModelManager.RunTimeModel.TopologyElementChanged -= OnTopologyElementChanged;
            this.rdmModelManager.RunTimeModel.RdmAttributeChanged -= OnRdmAttributeChanged;

            //UnHook group events
            this.CurrentGroup.GroupItemsListChanged -= OnGroupItemsListChanged;
        }

        private bool IsStartAddressMapped(ushort startAddress, ICollection<Guid> deviceGuids)
        {
            // Address 0 never counts as mapped, matching the zero-means-unset rule in
            // GetStartAddress.
            if (startAddress > 0)
            {
                foreach (Guid current in deviceGuids)
                {
                    LayoutItem layoutItem = this.CurrentGroup.Layout.GetElementByGuid(current) as LayoutItem;
                    if (layoutItem != null && GetStartAddress(layoutItem) == startAddress)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        private void OnRdmAttributeChanged(object sender, RdmModelAttributeChangedEventArgs e)
        {
            var startAddrAttr = e.ModelElement as RdmAttribute<ushort>;
            // Attributes of any other type or identifier are ignored.
            if (startAddrAttr == null || startAddrAttr.Identifier != OPS.K(52974)) // We only deal with start address attributes
                return;

            // Only the Added case uses this value. Changed and PropertyChanged restart the timer
            // and ignore the new value.
            ushort dmxChannel = (ushort)startAddrAttr.Value;
            var changedRunTimeItemId = e.ModelElementId;
            // Identifiers that do not reduce to a fixture identifier are ignored.
            RdmIdentifier? id = e.ModelElementId.ToFixtureIdentifier();
            if (id == null)
                return;

            switch (e.EventType)
            {
                // An addition is applied at once, without waiting for the timer, and only if its
                // controller, port and start address match a layout item of this group. If the
                // port id is missing or nothing is mapped, the break leaves the switch and nothing
                // is added.
                case RdmModelEventType.Added:

                    //To act on an attribute addition we need to confirm the start address attribute is
                    //indeed mapped to the current layout
                    lock (this.controllerPortMap)
                    {
                        Dictionary<uint, HashSet<Guid>> portMap;
                        if (!this.controllerPortMap.TryGetValue(changedRunTimeItemId.ControllerGuid, out portMap))
                            break;
                        HashSet<Guid> deviceGuids;
                        if (!changedRunTimeItemId.PortId.HasValue)
                            break;
                        if (!portMap.TryGetValue(changedRunTimeItemId.PortId.Value, out deviceGuids))
                            break;
                        if (!IsStartAddressMapped(dmxChannel, deviceGuids))
                            break;
                    }

                    // The identifiers lock is taken only after the controllerPortMap lock is
                    // released, so the two locks are never held together here.
                    lock (this.identifiers)
                    {
                        //The attribute has been confirmed, so add it if it does not yet exist in current layout
                        if (!this.identifiers.Contains(id.Value))
                        {
                            this.identifiers.Add(id.Value);
                        }
                    }
                    break;

                // A changed start address can move a fixture into or out of the group. A full
                // rebuild is therefore scheduled instead of an in-place edit.
                case RdmModelEventType.Changed:
                    this.RestartResetTimer();
                    break;
                    
                case RdmModelEventType.PropertyChanged:
                    this.RestartResetTimer();
                    break;

                default:
                    return;
            }
        }

        private void OnTopologyElementChanged(object sender, RdmModelTopologyElementChangedEventArgs e)
        {
            // Only removals are handled. New topology elements show up through their start-address
            // attribute being added.
            if (e.EventType != RdmModelEventType.Removed)
                return;
            switch (e.ModelElementId.TargetModelElement)
            {
                // A removed controller or port triggers a rebuild only if some item of this group
                // maps to it.
                case RdmModelElementTarget.Controller:
                    lock (this.controllerPortMap)
                    {
                        if (this.controllerPortMap.ContainsKey(e.ModelElementId.ControllerGuid))
                        {
                            this.RestartResetTimer();
                        }
                    }
                    break;
                case RdmModelElementTarget.Port:
                    lock (this.controllerPortMap)
                    {
                        Dictionary<uint, HashSet<Guid>> dict;
                        if (this.controllerPortMap.TryGetValue(e.ModelElementId.ControllerGuid, out dict))
                        {
                            if (e.ModelElementId.PortId.HasValue &&
                                dict.ContainsKey(e.ModelElementId.PortId.Value))
                            {
                                this.RestartResetTimer();
                            }
                        }
                    }
                    break;
                // A removed fixture or subdevice is dropped from the list at once. Remove does
                // nothing if the identifier was not there.
                case RdmModelElementTarget.Fixture:
                case RdmModelElementTarget.Subdevice:
                    // Is the removed item an output?
                    RdmIdentifier? id = e.ModelElementId.ToFixtureIdentifier();
                    if (id != null)
                    {
                        // find fixture and possibly remove it
                        lock (this.identifiers)
                        {
                            this.identifiers.Remove(id.Value);
                        }
                    }
                    break;
            }
        }

		/// <summary>
        /// Handles <see cref="ISystemModel.DeviceDisconnected"/> events.
		/// </summary>
		/// <param name="sender">The object that raised the event.</param>
		/// <param name="e">The event data.</param>
        private void OnDeviceDisconnected(object sender, BusRoleEventArgs e)
		{
            IBusInterface busInterface = e.BusInterface;
            IBusRole busRole = e.BusRole; // Due to de-/connecting everything relevant to us happens on master

            // Only DMX bus roles matter. Other bus types return early.
            if (busRole.Bus == null || busRole.Bus.Type != DmxBus.Type)
                return;

            if (busInterface.Type == DmxSlaveBusInterface.Type)
            {
                if (IsInLayout(busInterface.Device))
                    this.RestartResetTimer();
            }
            else if (busInterface.Type == DmxMasterBusInterface.Type)
            {
                lock (this.controllerPortMap)
                {
                    // Is this device (relevant for us)?
                    Guid deviceId = busInterface.Device.ID;
                    // A master matters only if it is already known as a controller of this group.
                    if (this.controllerPortMap.ContainsKey(deviceId))
                    {
                        this.RestartResetTimer();
                    }
                }
            }

		}

        /// <summary>
        /// Handles <see cref="ISystemModel.DeviceConnected"/> events.
        /// </summary>
        /// <param name="sender">The object that raised the event.</param>
        /// <param name="e">The event data.</param>
        private void OnDeviceConnected(object sender, BusRoleEventArgs e)
		{
            IBusInterface busInterface = e.BusInterface;
            IBusRole busRole = e.BusRole; // Due to de-/connecting everything relevant to us happens on master

            if (busRole.Bus == null || busRole.Bus.Type != DmxBus.Type)
                return;

            if (busInterface.Type == DmxSlaveBusInterface.Type)
            {
                if (IsInLayout(busInterface.Device))
                    this.RestartResetTimer();
            }
            else if (busInterface.Type == DmxMasterBusInterface.Type)
            {
                // On connect the master is not in controllerPortMap yet, so its slaves are checked
                // against the layout instead. One match is enough to schedule the rebuild.
                var remoteInterfaces = busInterface.BusConnection?.Bus?.GetRole(DmxBus.SlaveRole)?.Devices;
                if (remoteInterfaces != null)
                {
                    foreach (var i in remoteInterfaces)
                    {
                        if (IsInLayout(i.Device))
                        {
                            this.RestartResetTimer();
                            return;
                        }
                    }
                }
            }
		}

		/// <summary>
        /// Handles <see cref="ISystemModel.AttributeChanged"/> events.
		/// </summary>
		/// <param name="sender">The object that raised the event.</param>
		/// <param name="e">The event data.</param>
        private void OnAttributeChanged(object sender, AttributeEventArgs e)
		{
            var attribute = e.Attribute;
            // Only start-address changes on DMX slave interfaces reach the rebuild.
            if (attribute.Owner.Type != DmxSlaveBusInterface.Type || attribute.Descriptor != DmxSlaveBusInterface.AttributeStartAddress)
                return;

            IBusInterface owner = attribute.Owner as IBusInterface;
            if (owner != null && IsInLayout(owner.Device))
            {
                this.RestartResetTimer();
            }
		}

		/// <summary>
		///     Handles <see cref="Timer.Elapsed"/> events.
		/// </summary>
		/// <param name="sender">The object that raised the event.</param>
		/// <param name="e">The event data.</param>
		private void OnResetTimerElapsed(object sender, ElapsedEventArgs e)
		{
			// This runs on a thread-pool thread, so Reset may run at the same time as event handlers.
			// The locks on itemPaths, controllerPortMap and identifiers are what coordinate them.
			this.Reset();
		}

		/// <summary>
		///     Handles <see cref="LayoutGroup.GroupItemsListChanged"/> events.
		/// </summary>
		/// <param name="sender">The object that raised the event.</param>
		/// <param name="e">The event data.</param>
		private void OnGroupItemsListChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			switch (e.Action)
			{
				case NotifyCollectionChangedAction.Add:
                    // The count of the changed items should never be greater than 1.
                    List<LayoutItem> addedItems = new List<LayoutItem>(e.NewItems.Count);
                    foreach (int current in e.NewItems)
                    {
                        LayoutItem layoutItem = this.CurrentGroup.Layout.Elements[current] as LayoutItem;
                        if (layoutItem != null)
                            addedItems.Add(layoutItem);
                    }
                    Dictionary<Guid, ICollection<DmxPath>> dictionary = MapItems(addedItems);
                    if (dictionary != null && dictionary.Count > 0)
                    {
                        lock (this.itemPaths)
                        {
                            // AddRange adds the new items on top of the existing paths, and the
                            // port map is then rebuilt from the full set.
                            this.itemPaths.AddRange(dictionary);
                        }
                        // BuildPortMapping takes the controllerPortMap lock while itemPaths is
                        // locked. In Reset and Remove that same call runs without the itemPaths lock.
                        lock (this.itemPaths)
                        {
                            this.BuildPortMapping(this.itemPaths);
                        }
                        this.Remap();
                        break;
                    }
					break;
				case NotifyCollectionChangedAction.Remove:
                    bool flag = false;
                    // This reads OldItems for a Remove action. Items that are not found leave the
                    // flag false, and then no rebuild is done.
                    foreach (int current in e.OldItems)
                    {
                        LayoutItem layoutItem = this.CurrentGroup.Layout.Elements[current] as LayoutItem;
                        if (layoutItem != null)
                        {
                            lock (this.itemPaths)
                            {
                                // The flag becomes true if at least one item actually had paths
                                // recorded.
                                flag |= this.itemPaths.Remove(layoutItem.Id);
                            }
                        }
                    }
                    if (flag)
                    {
                        lock (this.itemPaths)
                        {
                            this.BuildPortMapping(this.itemPaths);
                        }
                        this.Remap();
                        break;
                    }
					break;
				// A replaced or moved item is not picked up until some other event triggers a
				// rebuild.
				case NotifyCollectionChangedAction.Replace:
				case NotifyCollectionChangedAction.Move:
					break;
				case NotifyCollectionChangedAction.Reset:
                    lock (this.itemPaths)
                    {
						// Clear, remap and port rebuild all run under one itemPaths lock, so Remap
						// never sees a half-filled map.
						this.itemPaths.Clear();
                        Dictionary<Guid, ICollection<DmxPath>> dictionary2 = MapGroup(CurrentGroup);
                        if (dictionary2 != null)
                        {
                            this.itemPaths.AddRange(dictionary2);
                            this.BuildPortMapping(this.itemPaths);
                        }
                    }
                    this.Remap();
                    break;
			}
		}



        /// <summary>
        /// Method called when the object is disposed
        /// </summary>
        public void Dispose()
        {
            if (!disposed)
            {
                disposed = true;

                // Done, unhook only the necessary events
                this.resetTimer.Elapsed -= this.OnResetTimerElapsed;
                this.resetTimer.Dispose();
                lock (this.identifiers)
                {
                    // Clearing raises a collection reset for anyone still bound to Identifiers.
                    this.identifiers.Clear();
                }
                
                //Unhook all events
                this.UnhookEvents();
            }
        }
	}
}
