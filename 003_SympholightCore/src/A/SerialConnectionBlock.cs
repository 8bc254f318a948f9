/*
 * Keeps a design-time workflow block's serial ports and their per-port settings in step with the
 * serial buses of its selected target device. When the target changes, OnTargetIdChanged asks the
 * device manager for RS-485 and RS-232 bus topologies and passes them to PopulatePortsFromBuses.
 * That method rebuilds one receive/transmit port pair plus six setting properties per bus whenever
 * the per-type bus counts differ from what BusConfigurations holds. OnPreBlockLoading recreates
 * such ports and settings from a persisted block before it loads, grouping them by index into
 * PortBusSet entries and registering them in busSetting and BusConfigurations, the state both
 * paths share. OnPropertyChanged adds or removes a loopback input port when the loopback flag is
 * toggled.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using Torverex.Base.Data;
using Torverex.Devices.Configuration;
using Torverex.Devices.Interfaces.Serial.Topology;
using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.Descriptors;
using SympholightCore.Workflow.Persistence;

namespace A
{
    internal sealed partial class SerialConnectionBlock : TargetBasedDesignTimeBlock
    {
        /// <summary>
        /// Source of bus topologies for a target. It may be null, and in that case
        /// OnTargetIdChanged treats the target as having no serial buses.
        /// </summary>
        private readonly DeviceManager deviceManager;

        /// <summary>
        /// Read-only view of the current port/bus sets. PopulatePortsFromBuses reassigns it to wrap
        /// busSetting on every call, so readers see the sets held in that list.
        /// </summary>
        public ReadOnlyCollection<PortBusSet> PortDescriptorSets
        {
            get
            {
                return this.portDescriptorSets;
            }
            private set
            {
                this.portDescriptorSets = value;
            }
        }

        /// <summary>
        /// Reacts only to the loopback flag: true inserts the loopback input port at the front and
        /// false removes it. Every other property is handled by the base call alone, which always
        /// runs first.
        /// </summary>
        protected override void OnPropertyChanged(IDesignTimeBlockProperty property)
        {
            base.OnPropertyChanged(property);

            Func<bool> onProperty = null;
            Func<bool> offProperty = null;

            onProperty = () =>
                {
                    // Builds a single design-time port from the loopback descriptor and inserts it
                    // at position 0, so it becomes the block's first port.
                    List<IDesignTimePort> designTimePorts = this.CreateDesignTimePorts(new List<IPortDescriptor> { UID.PropertyPortInputLoopback });
                    this.InsertPort(0, designTimePorts[0]);

                    return false;
                };

            offProperty = () =>
                {
                    // Looks up the existing loopback port by its descriptor and removes that one
                    // port.
                    this.RemovePorts(new List<IDesignTimePort> { this.GetPort(UID.PropertyPortInputLoopback) });

                    return false;
                };

            // Reference comparison against the loopback descriptor; properties with any other
            // descriptor fall through and do nothing further here.
            if (property.Descriptor == UID.PropertyUseLoopback)
            {
                // The cast assumes the loopback descriptor always carries a bool-valued property;
                // any other property type here would throw InvalidCastException.
                if (((IDesignTimeBlockProperty<bool>)property).Value)
                {
                    onProperty();
                    // Returning after the insert keeps the removal path below from also running.
                    return;
                }

                offProperty();
            }
        }

        /// <summary>
        /// Collects all RS-485 buses of the new target first and then all RS-232 buses, and that
        /// order fixes the 1-based numbering PopulatePortsFromBuses assigns.
        /// </summary>
        protected override void OnTargetIdChanged(string oldTargetId, string newTargetId)
        {
            base.OnTargetIdChanged(oldTargetId, newTargetId);

            // With no device manager or a null/empty target id the list stays empty.
            // PopulatePortsFromBuses then removes every set recorded in BusConfigurations, or does
            // nothing if it is already empty.
            List<BusInterface> serialBuses = new List<BusInterface>();
            if (this.deviceManager != null && !string.IsNullOrEmpty(newTargetId))
            {
                serialBuses.AddRange(this.deviceManager.GetTopologiesByType(newTargetId, SerialRs485BusInterface.Type));
                serialBuses.AddRange(this.deviceManager.GetTopologiesByType(newTargetId, SerialRs232BusInterface.Type));
            }

            this.PopulatePortsFromBuses(serialBuses);
        }

        /// <summary>
        /// Runs before a persisted block is loaded and recreates the serial ports and settings it
        /// carries that this block does not have yet. Ports are read first because a setting is
        /// kept only when a port with the same index was found.
        /// </summary>
        protected override void OnPreBlockLoading(IPersistentWorkflowBlock source)
        {
            base.OnPreBlockLoading(source);

            List<IPortDescriptor> portDescriptors = new List<IPortDescriptor>();
            List<BlockPropertyDescriptor> propertyDescriptors = new List<BlockPropertyDescriptor>();

            // Groups restored descriptors by the index parsed from each identifier, so receive and
            // transmit ports with the same index share one PortBusSet.
            Dictionary<int, PortBusSet> busSets = new Dictionary<int, PortBusSet>();

            for (int i = 0; i < source.Ports.Count; i++)
            {
                IPersistentWorkflowPort port = source.Ports[i];
                // Skips ports the block already has, so no port is created twice.
                if (this.GetPort(port.Identifier) == null)
                {
                    // Receive ports are recognised by an identifier prefix; both the index and the
                    // port number string are parsed from the identifier by UID helpers.
                    if (port.Identifier.StartsWith(StringTable.Get(116257), StringComparison.Ordinal))
                    {
                        int index = UID.CalculateSerialRxPortIndex(port.Identifier);

                        PortBusSet busSet;
                        // The first port seen for an index creates the set, whether that port is
                        // the receive or the transmit one in the persisted order.
                        if (!busSets.TryGetValue(index, out busSet))
                        {
                            busSet = new PortBusSet
                                         {
                                             Identifier = UID.CalculatePortNumberString(port.Identifier)
                                         };

                            busSets[index] = busSet;
                        }

                        // A persisted display name is kept; only a null or empty one is replaced
                        // by a description generated from the index and the port number string.
                        string displayNameRx = string.IsNullOrEmpty(port.DisplayName)
                                                     ? UID.CalculateSerialPortReceiveDescription(index, busSet.Identifier)
                                                     : port.DisplayName;
                        // Receive ports are inputs that allow only passive mode. The category text
                        // is built from a table prefix, the index and the port number string.
                        busSet.PortRx = new StringPortDescriptor(
                            port.Identifier,
                            displayNameRx,
                            PortDirection.In,
                            AllowedPortModes.Passive,
                            string.Concat(
                                StringTable.Get(116270), index.ToString(CultureInfo.InvariantCulture), StringTable.Get(28181), busSet.Identifier, StringTable.Get(24929)),
                            1,
                            1);

                        // Stores the updated set back under its index, so the dictionary entry
                        // carries the new descriptor whether PortBusSet has value or reference
                        // semantics.
                        busSets[index] = busSet;

                        portDescriptors.Add(busSet.PortRx);
                    }
                    else if (port.Identifier.StartsWith(StringTable.Get(112052), StringComparison.Ordinal))
                    {
                        // Mirror of the receive branch for transmit ports: its own prefix and
                        // index parser, an output direction, active mode and a transmit fallback
                        // description.
                        int index = UID.CalculateSerialTxPortIndex(port.Identifier);

                        PortBusSet busSet;
                        if (!busSets.TryGetValue(index, out busSet))
                        {
                            busSet = new PortBusSet
                                         {
                                             Identifier = UID.CalculatePortNumberString(port.Identifier)
                                         };

                            busSets[index] = busSet;
                        }

                        string displayNameTx = string.IsNullOrEmpty(port.DisplayName)
                                                     ? UID.CalculateSerialPortTransmitDescription(index, busSet.Identifier)
                                                     : port.DisplayName;
                        busSet.PortTx = new StringPortDescriptor(
                            port.Identifier,
                            displayNameTx,
                            PortDirection.Out,
                            AllowedPortModes.Active,
                            string.Concat(
                                StringTable.Get(116281), index.ToString(CultureInfo.InvariantCulture), StringTable.Get(28181), busSet.Identifier, StringTable.Get(24929)),
                            1,
                            1);

                        busSets[index] = busSet;

                        portDescriptors.Add(busSet.PortTx);
                    }
                }
            }

            // Each setting is matched by prefix to one of six kinds and attached only if a port
            // with the same index was restored above; otherwise it gets no descriptor. For
            // example, a receive-encoding property with index 3 produces nothing when no port of
            // index 3 was found.
            for (int i = 0; i < source.Properties.Count; i++)
            {
                IPersistentWorkflowProperty property = source.Properties[i];
                // Properties the block already owns are left alone.
                if (this.FindPropertyByIdentifier(property.Identifier) == null)
                {
                    if (property.Identifier.StartsWith(StringTable.Get(116083), StringComparison.Ordinal))
                    {
                        int index = UID.CalculateReceiveEncodingPropertyIndex(property.Identifier);

                        if (busSets.ContainsKey(index))
                        {
                            PortBusSet busSet = busSets[index];
                            // Encoding settings default to the enum's zero value and are readable
                            // at design time and run time.
                            busSet.PropertyReceiveEncoding = new EnumBlockPropertyDescriptor<StringEncoding>(
                                property.Identifier,
                                StringTable.Get(117118),
                                default(StringEncoding),
                                WorkflowPropertyAccess.DesignTimeRuntimeReadable,
                                string.Concat(StringTable.Get(117143), index.ToString(CultureInfo.InvariantCulture)),
                                string.Concat(StringTable.Get(116270), index.ToString(CultureInfo.InvariantCulture), StringTable.Get(28181), busSet.Identifier, StringTable.Get(24929)));
                            busSets[index] = busSet;

                            propertyDescriptors.Add(busSet.PropertyReceiveEncoding);
                        }
                    }
                    else if (property.Identifier.StartsWith(StringTable.Get(116104), StringComparison.Ordinal))
                    {
                        int index = UID.CalculateTransmitEncodingPropertyIndex(property.Identifier);
                        if (busSets.ContainsKey(index))
                        {
                            PortBusSet busSet = busSets[index];
                            busSet.PropertyTransmitEncoding = new EnumBlockPropertyDescriptor<StringEncoding>(
                                property.Identifier,
                                StringTable.Get(117118),
                                default(StringEncoding),
                                WorkflowPropertyAccess.DesignTimeRuntimeReadable,
                                string.Concat(StringTable.Get(117248), index.ToString(CultureInfo.InvariantCulture)),
                                string.Concat(StringTable.Get(116281), index.ToString(CultureInfo.InvariantCulture), StringTable.Get(28181), busSet.Identifier, StringTable.Get(24929)));
                            busSets[index] = busSet;

                            propertyDescriptors.Add(busSet.PropertyTransmitEncoding);
                        }
                    }
                    else if (property.Identifier.StartsWith(StringTable.Get(116127), StringComparison.Ordinal))
                    {
                        int index = UID.CalculateTxInitPropertyIndex(property.Identifier);
                        if (busSets.ContainsKey(index))
                        {
                            PortBusSet busSet = busSets[index];
                            // The init string is restored with an empty default.
                            busSet.PropertySerialInit = new StringBlockPropertyDescriptor(
                                property.Identifier,
                                StringTable.Get(117355),
                                string.Empty,
                                WorkflowPropertyAccess.DesignTimeRuntimeReadable,
                                string.Concat(StringTable.Get(117382), index.ToString(CultureInfo.InvariantCulture)),
                                string.Concat(StringTable.Get(116281), index.ToString(CultureInfo.InvariantCulture), StringTable.Get(28181), busSet.Identifier, StringTable.Get(24929)));
                            busSets[index] = busSet;

                            propertyDescriptors.Add(busSet.PropertySerialInit);
                        }
                    }
                    else if (property.Identifier.StartsWith(StringTable.Get(116152), StringComparison.Ordinal))
                    {
                        int index = UID.CalculateTxEndPropertyIndex(property.Identifier);
                        if (busSets.ContainsKey(index))
                        {
                            PortBusSet busSet = busSets[index];
                            // The end string is restored with an empty default, unlike the rebuild
                            // path, which uses a table string as its default.
                            busSet.PropertySerialEnd = new StringBlockPropertyDescriptor(
                                property.Identifier,
                                StringTable.Get(117485),
                                string.Empty,
                                WorkflowPropertyAccess.DesignTimeRuntimeReadable,
                                string.Concat(StringTable.Get(117518), index.ToString(CultureInfo.InvariantCulture)),
                                string.Concat(StringTable.Get(116281), index.ToString(CultureInfo.InvariantCulture), StringTable.Get(28181), busSet.Identifier, StringTable.Get(24929)));
                            busSets[index] = busSet;

                            propertyDescriptors.Add(busSet.PropertySerialEnd);
                        }
                    }
                    else if (property.Identifier.StartsWith(StringTable.Get(116183), StringComparison.Ordinal))
                    {
                        int index = UID.CalculateTimeoutPropertyIndex(property.Identifier);
                        if (busSets.ContainsKey(index))
                        {
                            PortBusSet busSet = busSets[index];
                            // The timeout is restored with a default of 500, the same default the
                            // rebuild path uses.
                            busSet.PropertySerialTimeout = new Int64BlockPropertyDescriptor(
                                property.Identifier,
                                StringTable.Get(117593),
                                500,
                                WorkflowPropertyAccess.DesignTimeRuntimeReadable,
                                string.Concat(StringTable.Get(117624), index.ToString(CultureInfo.InvariantCulture)),
                                string.Concat(StringTable.Get(116281), index.ToString(CultureInfo.InvariantCulture), StringTable.Get(28181), busSet.Identifier, StringTable.Get(24929)));
                            busSets[index] = busSet;

                            propertyDescriptors.Add(busSet.PropertySerialTimeout);
                        }
                    }
                    else if (property.Identifier.StartsWith(StringTable.Get(116212), StringComparison.Ordinal))
                    {
                        int index = UID.CalculateBufferPropertyIndex(property.Identifier);
                        if (busSets.ContainsKey(index))
                        {
                            PortBusSet busSet = busSets[index];
                            // The buffer size is restored with a default of 512, matching the
                            // rebuild path.
                            busSet.PropertySerialBuffer = new Int64BlockPropertyDescriptor(
                                property.Identifier,
                                StringTable.Get(117784),
                                512,
                                WorkflowPropertyAccess.DesignTimeRuntimeReadable,
                                string.Concat(StringTable.Get(117833), index.ToString(CultureInfo.InvariantCulture)),
                                string.Concat(StringTable.Get(116281), index.ToString(CultureInfo.InvariantCulture), StringTable.Get(28181), busSet.Identifier, StringTable.Get(24929)));
                            busSets[index] = busSet;

                            propertyDescriptors.Add(busSet.PropertySerialBuffer);
                        }
                    }
                }
            }

            // Every restored set is added to busSetting and, under its Identifier (the parsed port
            // number string), to BusConfigurations. PopulatePortsFromBuses later compares those
            // keys against bus type names.
            foreach (PortBusSet busSet in busSets.Values)
            {
                this.busSetting.Add(busSet);

                List<PortBusSet> portBusSets;
                if (!this.BusConfigurations.TryGetValue(busSet.Identifier, out portBusSets))
                {
                    portBusSets = new List<PortBusSet>();
                    this.BusConfigurations.Add(busSet.Identifier, portBusSets);
                }

                portBusSets.Add(busSet);
            }

            // Design-time ports and properties are created and added in one batch each, after
            // every set is complete.
            this.AddPorts(this.CreateDesignTimePorts(portDescriptors));
            this.AddProperties(this.CreateDesignTimeProperties(propertyDescriptors));
        }

        /// <summary>
        /// Checks whether the block's serial layout matches the given buses and, only when it does
        /// not, removes every existing serial port and setting and builds a fresh set per bus. The
        /// final AddPorts/AddProperties calls run either way but add nothing without a rebuild,
        /// because their descriptor lists stay empty.
        /// </summary>
        private void PopulatePortsFromBuses(IList<BusInterface> serialBuses)
        {
            // types keeps one entry per bus in input order, duplicates included, while counts
            // tallies buses per type name. Example: buses of types A, A, B give types [A, A, B]
            // and counts {A: 2, B: 1}.
            List<string> types = new List<string>(serialBuses.Count);

            Dictionary<string, int> counts = new Dictionary<string, int>();

            for (int i = 0; i < serialBuses.Count; i++)
            {
                types.Add(serialBuses[i].Type.Name);
                if (!counts.ContainsKey(serialBuses[i].Type.Name))
                {
                    counts.Add(serialBuses[i].Type.Name, 0);
                }

                counts[serialBuses[i].Type.Name]++;
            }

            // A rebuild is needed when the number of distinct type names differs from the key
            // count of BusConfigurations, or when any type is missing there or has a different
            // number of stored sets. With counts {A: 2, B: 1} and stored {A: two sets, B: one set}
            // the flag stays false and nothing changes.
            bool flag = counts.Count != this.BusConfigurations.Count;
            if (!flag)
            {
                // Walks types rather than counts, so a repeated type is checked more than once
                // with the same result. The loop stops at the first mismatch.
                for (int i = 0; i < types.Count; i++)
                {
                    string type = types[i];
                    List<PortBusSet> result;
                    if (this.BusConfigurations.TryGetValue(type, out result))
                    {
                        int one = counts[type];
                        int two = result.Count;

                        flag = one != two;
                    }
                    else
                    {
                        flag = true;
                    }

                    if (flag)
                    {
                        break;
                    }
                }
            }

            List<IDesignTimePort> designTimePorts = new List<IDesignTimePort>();
            List<IDesignTimeBlockProperty> designTimeBlockProperties = new List<IDesignTimeBlockProperty>();

            List<IPortDescriptor> designTimePortDescriptors = new List<IPortDescriptor>();
            List<BlockPropertyDescriptor> designTimePropertyDescriptors = new List<BlockPropertyDescriptor>();

            if (flag)
            {
                // Looks up the design-time port and property for every descriptor of every stored
                // set before anything is cleared, because these lookups need the descriptors held
                // in those sets.
                foreach (string busType in this.BusConfigurations.Keys)
                {
                    List<PortBusSet> busSets = this.BusConfigurations[busType];
                    for (int i = 0; i < busSets.Count; i++)
                    {
                        PortBusSet busSet = busSets[i];

                        designTimePorts.Add(this.GetPort(busSet.PortRx));
                        designTimePorts.Add(this.GetPort(busSet.PortTx));

                        designTimeBlockProperties.Add(this.GetProperty(busSet.PropertyReceiveEncoding));
                        designTimeBlockProperties.Add(this.GetProperty(busSet.PropertyTransmitEncoding));
                        designTimeBlockProperties.Add(this.GetProperty(busSet.PropertySerialInit));
                        designTimeBlockProperties.Add(this.GetProperty(busSet.PropertySerialEnd));
                        designTimeBlockProperties.Add(this.GetProperty(busSet.PropertySerialBuffer));
                        designTimeBlockProperties.Add(this.GetProperty(busSet.PropertySerialTimeout));
                    }
                }

                this.RemovePorts(designTimePorts);
                this.RemoveProperties(designTimeBlockProperties);

                // Both collections are emptied before the rebuild, so the new sets fully replace
                // the old ones.
                this.BusConfigurations.Clear();
                this.busSetting.Clear();

                // Numbers buses from 1 across the whole list, not per type: with A, A, B the sets
                // get indices 1, 2 and 3, and each set is filed under its type name in
                // BusConfigurations.
                for (int i = 0; i < types.Count; i++)
                {
                    string busType = types[i];
                    List<PortBusSet> busSets;
                    if (!this.BusConfigurations.TryGetValue(busType, out busSets))
                    {
                        busSets = new List<PortBusSet>();
                        this.BusConfigurations.Add(busType, busSets);
                    }

                    // Each set gets a receive port, a transmit port and six settings. Their
                    // identifiers and categories are derived from the same 1-based index and the
                    // bus type name.
                    PortBusSet busSet = new PortBusSet
                    {
                        Identifier = busType,
                        PortRx = new StringPortDescriptor(
                            UID.CalculateSerialPortRxIdentifier(i + 1, busType),
                            UID.CalculateSerialPortReceiveDescription(i + 1, busType),
                            PortDirection.In,
                            AllowedPortModes.Passive,
                            string.Concat(StringTable.Get(116270), (i + 1).ToString(CultureInfo.InvariantCulture), StringTable.Get(28181), busType, StringTable.Get(24929)),
                            1,
                            1),

                        PortTx = new StringPortDescriptor(
                            UID.CalculateSerialPortTxIdentifier(i + 1, busType),
                            UID.CalculateSerialPortTransmitDescription(i + 1, busType),
                            PortDirection.Out,
                            AllowedPortModes.Active,
                            string.Concat(StringTable.Get(116281), (i + 1).ToString(CultureInfo.InvariantCulture), StringTable.Get(28181), busType, StringTable.Get(24929)),
                            1,
                            1),

                        PropertyReceiveEncoding = new EnumBlockPropertyDescriptor<StringEncoding>(
                            UID.CalculateReceiveEncodingPropertyIdentifier(i + 1),
                            StringTable.Get(117118),
                            default(StringEncoding),
                            WorkflowPropertyAccess.DesignTimeRuntimeReadable,
                            string.Concat(StringTable.Get(117143), (i + 1)),
                            string.Concat(StringTable.Get(116270), (i + 1).ToString(CultureInfo.InvariantCulture), StringTable.Get(28181), busType, StringTable.Get(24929))),

                        PropertyTransmitEncoding = new EnumBlockPropertyDescriptor<StringEncoding>(
                            UID.CalculateTransmitEncodingPropertyIdentifier(i + 1),
                            StringTable.Get(117118),
                            default(StringEncoding),
                            WorkflowPropertyAccess.DesignTimeRuntimeReadable,
                            string.Concat(StringTable.Get(117248), (i + 1)),
                            string.Concat(StringTable.Get(116281), (i + 1).ToString(CultureInfo.InvariantCulture), StringTable.Get(28181), busType, StringTable.Get(24929))),

                        PropertySerialInit = new StringBlockPropertyDescriptor(
                            UID.CalculateTxInitPropertyIdentifier(i + 1),
                            StringTable.Get(117355),
                            string.Empty,
                            WorkflowPropertyAccess.DesignTimeRuntimeReadable,
                            string.Concat(StringTable.Get(117382), i + 1),
                            string.Concat(StringTable.Get(116281), (i + 1).ToString(CultureInfo.InvariantCulture), StringTable.Get(28181), busType, StringTable.Get(24929))),

                        PropertySerialEnd = new StringBlockPropertyDescriptor(
                            UID.CalculateTxEndPropertyIdentifier(i + 1),
                            StringTable.Get(117485),
                            StringTable.Get(118017),
                            WorkflowPropertyAccess.DesignTimeRuntimeReadable,
                            StringTable.Get(117518),
                            string.Concat(StringTable.Get(116281), (i + 1).ToString(CultureInfo.InvariantCulture), StringTable.Get(28181), busType, StringTable.Get(24929))),

                        PropertySerialTimeout = new Int64BlockPropertyDescriptor(
                            UID.CalculateTimeoutPropertyIdentifier(i + 1),
                            StringTable.Get(117593),
                            500,
                            WorkflowPropertyAccess.DesignTimeRuntimeReadable,
                            StringTable.Get(117624),
                            string.Concat(StringTable.Get(116281), (i + 1).ToString(CultureInfo.InvariantCulture), StringTable.Get(28181), busType, StringTable.Get(24929))),

                        PropertySerialBuffer = new Int64BlockPropertyDescriptor(
                            UID.CalculateBufferPropertyIdentifier(i + 1),
                            StringTable.Get(117784),
                            512,
                            WorkflowPropertyAccess.DesignTimeRuntimeReadable,
                            StringTable.Get(117833),
                            string.Concat(StringTable.Get(116281), (i + 1).ToString(CultureInfo.InvariantCulture), StringTable.Get(28181), busType, StringTable.Get(24929)))
                    };

                    // Limits the buffer size to the range 1 to long.MaxValue and the timeout to 0
                    // to long.MaxValue.
                    busSet.PropertySerialBuffer.AddAttributes(new BlockPropertyValueRangeAttribute(1L, long.MaxValue));
                    busSet.PropertySerialTimeout.AddAttributes(new BlockPropertyValueRangeAttribute(0L, long.MaxValue));

                    // The set is registered in both the per-type list and busSetting, so the two
                    // collections stay consistent.
                    busSets.Add(busSet);
                    this.busSetting.Add(busSet);

                    // Descriptors are only queued here; they become design-time ports and
                    // properties after the loop.
                    designTimePortDescriptors.Add(busSet.PortRx);
                    designTimePortDescriptors.Add(busSet.PortTx);

                    designTimePropertyDescriptors.Add(busSet.PropertyReceiveEncoding);
                    designTimePropertyDescriptors.Add(busSet.PropertyTransmitEncoding);
                    designTimePropertyDescriptors.Add(busSet.PropertySerialInit);
                    designTimePropertyDescriptors.Add(busSet.PropertySerialEnd);
                    designTimePropertyDescriptors.Add(busSet.PropertySerialBuffer);
                    designTimePropertyDescriptors.Add(busSet.PropertySerialTimeout);
                }
            }

            // Reassigned on every call, whether or not a rebuild happened.
            this.PortDescriptorSets = this.busSetting.AsReadOnly();

            // Adds ports before properties, the same order OnPreBlockLoading uses.
            this.AddPorts(this.CreateDesignTimePorts(designTimePortDescriptors));
            this.AddProperties(this.CreateDesignTimeProperties(designTimePropertyDescriptors));
        }
    }
}
