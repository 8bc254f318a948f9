/*
 * Adds the dynamic, per-decoder part of the encoder design-time block: for each serial bus
 * interface of the targeted device it keeps a DmxPortDescriptorSet holding a limited input port,
 * an actual output port and six properties. A target change gathers the device's RS-485 master and
 * RS-232 interfaces and hands them to RefreshControls, which rebuilds the sets only when the
 * per-type counts differ from what is stored. Before a saved block loads, OnPreBlockLoading
 * recreates sets from the identifiers of persisted ports and properties the block does not already
 * have. Both paths update PortDescriptorSetAsciiCollection and
 * PortDescriptorSetAsciiByNameDictionary together.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Torverex.Contracts.Internal.Data;
using Torverex.Devices.Contracts.Internal.Configuration;
using SympholightCore.Workflow.Model;
using Torverex.Devices.Interfaces.Serial.Topology;
using SympholightCore.Workflow.Model.Descriptors;
using TorveRexStrings = Torverex.Contracts.Internal.Localization.TorverexStrings;

namespace SympholightCore.Devices.Interfaces.Serial.Protocols.Encoder
{
    internal sealed partial class DmxEncoderBlock : TargetBasedDesignTimeBlock
    {
        /// <summary>
        /// Manager queried for the target device's bus interfaces; while it is null, a target
        /// change yields an empty interface list.
        /// </summary>
        private readonly SerialDeviceManager controller;
        /// <summary>
        /// Read-only view of the descriptor sets, reassigned at the end of each RefreshControls
        /// call.
        /// </summary>
        public ReadOnlyCollection<DmxPortDescriptorSet> PortDescriptorSets { get; private set; }

        protected override void OnPropertyChanged(IDesignTimeBlockProperty property)
        {
            base.OnPropertyChanged(property);

            // Toggling LimitSentDataLength adds or removes the single port described by
            // UnderlyingDataLengthOfDataAsActualValue; the base handler has already run.
            if(property.Descriptor == DmxEncoderController.LimitSentDataLength)
            {
                if(((IDesignTimeBlockProperty<Boolean>)property).Value == true)
                {
                    List<IDesignTimePort> addPorts = CreateDesignTimePorts(new List<IPortDescriptor> { DmxEncoderController.UnderlyingDataLengthOfDataAsActualValue });
                    // A true value creates that port and inserts it at index 0, ahead of the
                    // existing ports, then returns so the removal below is skipped.
                    InsertPort(0, addPorts[0]);
                    return;
                }
                // A false value removes the port looked up by the same descriptor.
                RemovePorts(new List<IDesignTimePort> { GetPort(DmxEncoderController.UnderlyingDataLengthOfDataAsActualValue) });
            }
        }

        protected override void OnTargetIdChanged(String oldTargetId, String newTargetId)
        {
            base.OnTargetIdChanged(oldTargetId, newTargetId);

            // Interfaces are added RS-485 master first, then RS-232, and RefreshControls numbers
            // decoders by list position, so this order decides which interface becomes decoder 1.
            // With a null controller or an empty target id the list stays empty, and
            // RefreshControls then removes every stored set, if there are any.
            List<IBusInterface> ebis = new List<IBusInterface>();
            if(controller != null && !String.IsNullOrEmpty(newTargetId))
            {
                ebis.AddRange(controller.GetEbeis(newTargetId, SerialRs485MasterBusInterface.Type));
                ebis.AddRange(controller.GetEbeis(newTargetId, SerialRs232BusInterface.Type));
            }
            RefreshControls(ebis);
        }

        /// <summary>
        /// Rebuilds descriptor sets for dynamic ports and properties found in the persisted block
        /// that the block does not yet have, grouped by the output number parsed from each
        /// identifier.
        /// </summary>
        protected override void OnPreBlockLoading(SympholightCore.Workflow.Persistence.IPersistentWorkflowBlock source)
        {
            base.OnPreBlockLoading(source);

            List<IPortDescriptor> descriptors = new List<IPortDescriptor>();
            List<BlockPropertyDescriptor> properties = new List<BlockPropertyDescriptor>();
            // Keyed by output number; a set is created by whichever of its two ports is read first
            // and completed by the other port and by the properties pass.
            Dictionary<Int32, DmxPortDescriptorSet> desSets = new Dictionary<Int32, DmxPortDescriptorSet>();

            //Create Dynamic Ports and Properties
            for(Int32 i = 0; i < source.Ports.Count; i++)
            {
                SympholightCore.Workflow.Persistence.IPersistentWorkflowPort p = source.Ports[i];
                // Ports already present on the block are skipped, so only dynamic ones are
                // recreated.
                if(GetPort(p.Identifier) == null)
                {
                    // A limit-prefixed identifier becomes the set's passive input port and an
                    // actual-prefixed one its active output port; identifiers matching neither
                    // prefix are ignored.
                    if(p.Identifier.StartsWith(DmxEncoderController.PortDescriptorLimitOutputPrefix, StringComparison.Ordinal))
                    {
                        Int32 outputNumber = DmxEncoderController.GetLimitOutputNumber(p.Identifier);
                        DmxPortDescriptorSet dammySet;
                        if(!desSets.TryGetValue(outputNumber, out dammySet))
                        {
                            // The set name is taken from the identifier, and both ports of one
                            // output share it.
                            dammySet = new DmxPortDescriptorSet { Name = DmxEncoderController.GetOutputNameFromIdentifier(p.Identifier) };
                            desSets[outputNumber] = dammySet;
                        }
                            
                        // An empty or missing saved display name falls back to the default name
                        // built from the output number and set name.
                        String name = String.IsNullOrEmpty(p.DisplayName) ? DmxEncoderController.GetPortLimitOutputDefaultDisplayName(outputNumber, dammySet.Name) : p.DisplayName;
                        // The group label concatenates the limit group name, the output number and
                        // the set name between the qualifier markers; for output 2 it is
                        // LimitOutputGroupName + "2" + DeviceTypeNameQualifierStart + name +
                        // DeviceTypeNameQualifierEnd.
                        dammySet.LimitedDataLengthOfData = new StringPortDescriptor(p.Identifier, name, PortDirection.In, AllowedPortModes.Passive, DmxEncoderController.LimitOutputGroupName + outputNumber + DeviceTypeNameQualifierStart + dammySet.Name + DeviceTypeNameQualifierEnd, 1, 1);
                        desSets[outputNumber] = dammySet;
                        descriptors.Add(dammySet.LimitedDataLengthOfData);
                    }
                    else if(p.Identifier.StartsWith(DmxEncoderController.PortDescriptorActualOutputPrefix, StringComparison.Ordinal))
                    {
                        // Same handling as the limit branch, but the port is an active output
                        // placed in the actual-output group.
                        Int32 outputNumber = DmxEncoderController.GetActualOutputNumber(p.Identifier);
                        DmxPortDescriptorSet dammySet;
                        if(!desSets.TryGetValue(outputNumber, out dammySet))
                        {
                            dammySet = new DmxPortDescriptorSet { Name = DmxEncoderController.GetOutputNameFromIdentifier(p.Identifier) };
                            desSets[outputNumber] = dammySet;
                        }

                        String name = String.IsNullOrEmpty(p.DisplayName) ? DmxEncoderController.GetPortActualOutputDefaultDisplayName(outputNumber, dammySet.Name) : p.DisplayName;
                        dammySet.UnderlyingDataLengthOfData = new StringPortDescriptor(p.Identifier, name, PortDirection.Out, AllowedPortModes.Active, DmxEncoderController.ActualOutputGroupName + outputNumber + DeviceTypeNameQualifierStart + dammySet.Name + DeviceTypeNameQualifierEnd, 1, 1);
                        desSets[outputNumber] = dammySet;
                        descriptors.Add(dammySet.UnderlyingDataLengthOfData);
                    }
                }
            }

            // Properties are handled after all ports because each one attaches only to a set a
            // port already created; a property whose output number has no set is dropped.
            for(Int32 i = 0; i < source.Properties.Count; i++)
            {
                SympholightCore.Workflow.Persistence.IPersistentWorkflowProperty p = source.Properties[i];
                // Properties the block already has are skipped.
                if(FindPropertyByIdentifier(p.Identifier) == null)
                {
                    if(p.Identifier.StartsWith(DmxEncoderController.PropertyStringEncodingOutputPrefix, StringComparison.Ordinal))
                    {
                        // Each property kind has its own prefix and its own parser for the output
                        // number.
                        Int32 outputNumber = DmxEncoderController.GetStrintEncodingOutputNumber(p.Identifier);

                        if(desSets.ContainsKey(outputNumber) == true)
                        {
                            DmxPortDescriptorSet dammySet = desSets[outputNumber];
                            // The limited-side string encoding is the only property placed in the
                            // limit-output group; the others below go to the actual-output group.
                            // The descriptor gets a default value here; the persisted value is not
                            // read in this method.
                            dammySet.StringEncoding = new EnumBlockPropertyDescriptor<StringEncoding>(p.Identifier, TorveRexStrings.SharedMemoryElementNames_StringEncoding, default(StringEncoding), WorkflowPropertyAccess.DesignTimeRuntimeReadable, DmxEncoderController.PropertyStringEncodingDescription + outputNumber, DmxEncoderController.LimitOutputGroupName + outputNumber + DeviceTypeNameQualifierStart + dammySet.Name + DeviceTypeNameQualifierEnd);
                            desSets[outputNumber] = dammySet;
                            properties.Add(dammySet.StringEncoding);
                        }
                    }
                    else if(p.Identifier.StartsWith(DmxEncoderController.PropertyActualStringEncodingOutputPrefix, StringComparison.Ordinal))
                    {
                        Int32 outputNumber = DmxEncoderController.GetActualStringEncodingOutputNumber(p.Identifier);
                        if(desSets.ContainsKey(outputNumber) == true)
                        {
                            DmxPortDescriptorSet dammySet = desSets[outputNumber];
                            dammySet.ActualStringEncoding = new EnumBlockPropertyDescriptor<StringEncoding>(p.Identifier, TorveRexStrings.SharedMemoryElementNames_StringEncoding, default(StringEncoding), WorkflowPropertyAccess.DesignTimeRuntimeReadable, DmxEncoderController.PropertyActualStringEncodingDescription + outputNumber, DmxEncoderController.ActualOutputGroupName + outputNumber + DeviceTypeNameQualifierStart + dammySet.Name + DeviceTypeNameQualifierEnd);
                            desSets[outputNumber] = dammySet;
                            properties.Add(dammySet.ActualStringEncoding);
                        }
                    }
                    else if(p.Identifier.StartsWith(DmxEncoderController.PropertyLimitedValueOutputPrefix, StringComparison.Ordinal))
                    {
                        Int32 outputNumber = DmxEncoderController.GetLimitedValueOutputNumber(p.Identifier);
                        if(desSets.ContainsKey(outputNumber) == true)
                        {
                            DmxPortDescriptorSet dammySet = desSets[outputNumber];
                            dammySet.LimitedAsciiData = new StringBlockPropertyDescriptor(p.Identifier, TorveRexStrings.SharedMemoryElementNames_LimitedDataAsActualValue, String.Empty, WorkflowPropertyAccess.DesignTimeRuntimeReadable, DmxEncoderController.PropertyLimitedValueDescription + outputNumber, DmxEncoderController.ActualOutputGroupName + outputNumber + DeviceTypeNameQualifierStart + dammySet.Name + DeviceTypeNameQualifierEnd);
                            desSets[outputNumber] = dammySet;
                            properties.Add(dammySet.LimitedAsciiData);
                        }
                    }
                    else if(p.Identifier.StartsWith(DmxEncoderController.PropertyActualValueOutputPrefix, StringComparison.Ordinal))
                    {
                        Int32 outputNumber = DmxEncoderController.GetActualValueOutputNumber(p.Identifier);
                        if(desSets.ContainsKey(outputNumber) == true)
                        {
                            DmxPortDescriptorSet dammySet = desSets[outputNumber];
                            dammySet.UnderlyingAsciiData = new StringBlockPropertyDescriptor(p.Identifier, TorveRexStrings.SharedMemoryElementNames_ActualValue, String.Empty, WorkflowPropertyAccess.DesignTimeRuntimeReadable, DmxEncoderController.PropertyActualValueDescription + outputNumber, DmxEncoderController.ActualOutputGroupName + outputNumber + DeviceTypeNameQualifierStart + dammySet.Name + DeviceTypeNameQualifierEnd);
                            desSets[outputNumber] = dammySet;
                            properties.Add(dammySet.UnderlyingAsciiData);
                        }
                    }
                    else if(p.Identifier.StartsWith(DmxEncoderController.PropertyResendQueueSizeOutputPrefix, StringComparison.Ordinal))
                    {
                        Int32 outputNumber = DmxEncoderController.GetResendQueueSizeOutputNumber(p.Identifier);
                        if(desSets.ContainsKey(outputNumber) == true)
                        {
                            DmxPortDescriptorSet dammySet = desSets[outputNumber];
                            // Default resend queue size is 500, the same default RefreshControls
                            // uses.
                            dammySet.ResendQueueSize = new Int64BlockPropertyDescriptor(p.Identifier, TorveRexStrings.WorkflowModelDescriptors_UDP_ResendQueueSize, 500L, WorkflowPropertyAccess.DesignTimeRuntimeReadable, DmxEncoderController.DescriptionResendQueueSize + outputNumber, DmxEncoderController.ActualOutputGroupName + outputNumber + DeviceTypeNameQualifierStart + dammySet.Name + DeviceTypeNameQualifierEnd);
                            desSets[outputNumber] = dammySet;
                            properties.Add(dammySet.ResendQueueSize);
                        }
                    }
                    else if(p.Identifier.StartsWith(DmxEncoderController.PropertyMaxQueuedValuesOutputPrefix, StringComparison.Ordinal))
                    {
                        Int32 outputNumber = DmxEncoderController.GetMaxQueuedValuesOutputNumber(p.Identifier);
                        if(desSets.ContainsKey(outputNumber) == true)
                        {
                            DmxPortDescriptorSet dammySet = desSets[outputNumber];
                            // Default maximum queued values is 512, the same default
                            // RefreshControls uses.
                            dammySet.MaxQueueSize = new Int64BlockPropertyDescriptor(p.Identifier, TorveRexStrings.WorkflowModelDescriptors_UDP_MaxQeuedValues, 512L, WorkflowPropertyAccess.DesignTimeRuntimeReadable, DmxEncoderController.DescriptionMaxQueuedValues + outputNumber, DmxEncoderController.ActualOutputGroupName + outputNumber + DeviceTypeNameQualifierStart + dammySet.Name + DeviceTypeNameQualifierEnd);
                            desSets[outputNumber] = dammySet;
                            properties.Add(dammySet.MaxQueueSize);
                        }
                    }
                }
            }

            // Each rebuilt set is registered in both the flat collection and the by-name lists,
            // which RefreshControls later compares against and removes from.
            foreach(DmxPortDescriptorSet dmxSet in desSets.Values)
            {
                //Maintain a collection of all descriptors sets.
                PortDescriptorSetAsciiCollection.Add(dmxSet);

                List<DmxPortDescriptorSet> srcList;
                // Sets are grouped by type name, so several outputs of the same type share one
                // list.
                if(!PortDescriptorSetAsciiByNameDictionary.TryGetValue(dmxSet.Name, out srcList))
                {
                    srcList = new List<DmxPortDescriptorSet>();
                    PortDescriptorSetAsciiByNameDictionary.Add(dmxSet.Name, srcList);
                }
                srcList.Add(dmxSet);
            }

            // Ports and properties are created in one batch each, after both passes are done.
            AddPorts(CreateDesignTimePorts(descriptors));
            AddProperties(CreateDesignTimeProperties(properties));
        }

        /// <summary>
        /// Compares the given interfaces with the stored sets and, when they differ, removes every
        /// stored dynamic port and property and builds fresh sets numbered by position.
        /// </summary>
        private void RefreshControls(IList<IBusInterface> ebis)
        {
            List<string> decoderNames = new List<string>(ebis.Count);
            Dictionary<string, int> deviceTypeCount = new Dictionary<string, int>();
            bool sameDevices = false;

            //Get how many decoders of each type there are
            for(Int32 i = 0; i < ebis.Count; i++)
            {
                // Counts interfaces per type name; for interfaces of types A, B, A the counts
                // become A:2 and B:1.
                decoderNames.Add(ebis[i].Type.Name);
                if(deviceTypeCount.ContainsKey(ebis[i].Type.Name) == false)
                {
                    deviceTypeCount.Add(ebis[i].Type.Name, 0);
                }
                deviceTypeCount[ebis[i].Type.Name] += 1;
            }

            //Are the configured devices the same as our old device list?
            sameDevices = (deviceTypeCount.Count == PortDescriptorSetAsciiByNameDictionary.Count);
            // This count compares the number of distinct type names on the device with the number
            // of distinct type names stored; the per-name check below compares counts per type.
            if(sameDevices == true)
            {
                // Only counts are matched, not order or numbering: with stored lists A:2 and B:1,
                // an input of B, A, A still counts as the same, and the old sets stay.
                for(Int32 i = 0; i < decoderNames.Count; i++)
                {
                    String decoderName = decoderNames[i];
                    List<DmxPortDescriptorSet> srcList;
                    // A name missing from the dictionary or a count mismatch on a name present
                    // forces a rebuild.
                    if(PortDescriptorSetAsciiByNameDictionary.TryGetValue(decoderName, out srcList))
                    {
                        Int32 dcec = deviceTypeCount[decoderName];
                        Int32 ppCount = srcList.Count;

                        sameDevices = (dcec == ppCount);
                    }
                    else
                    {
                        sameDevices = false;
                    }

                    if(sameDevices == false)
                    {
                        break;
                    }
                }
            }

            // Batches for removal and addition; on the unchanged path they all stay empty.
            List<IDesignTimePort> removePt = new List<IDesignTimePort>();
            List<IDesignTimeBlockProperty> removePt2 = new List<IDesignTimeBlockProperty>();
            List<IPortDescriptor> addPt = new List<IPortDescriptor>();
            List<BlockPropertyDescriptor> addPr = new List<BlockPropertyDescriptor>();

            //Delete all previous dynamic ports
            if(sameDevices == false)
            {
                // Every stored set contributes its two ports and six properties to the removal
                // batch.
                foreach(String key in PortDescriptorSetAsciiByNameDictionary.Keys)
                {
                    List<DmxPortDescriptorSet> srcList = PortDescriptorSetAsciiByNameDictionary[key];
                    for(Int32 i = 0; i < srcList.Count; i++)
                    {
                        DmxPortDescriptorSet pd = srcList[i];

                        removePt.Add(GetPort(pd.LimitedDataLengthOfData));
                        removePt.Add(GetPort(pd.UnderlyingDataLengthOfData));
                        removePt2.Add(this.GetProperty(pd.StringEncoding));
                        removePt2.Add(this.GetProperty(pd.ActualStringEncoding));
                        removePt2.Add(this.GetProperty(pd.LimitedAsciiData));
                        removePt2.Add(this.GetProperty(pd.UnderlyingAsciiData));
                        removePt2.Add(this.GetProperty(pd.MaxQueueSize));
                        removePt2.Add(this.GetProperty(pd.ResendQueueSize));
                    }
                }
                // Removal happens before the dictionary and collection are cleared, because the
                // lookups above read the stored descriptors.
                RemovePorts(removePt);
                RemoveProperties(removePt2);
            }

            //Create new dynamic ports
            //Only need to recalcluate our ports if the devices in the ebe is different from the old devices...
            if(sameDevices == false)
            {
                PortDescriptorSetAsciiByNameDictionary.Clear();
                this.PortDescriptorSetAsciiCollection.Clear();

                for(Int32 i = 0; i < ebis.Count; i++)
                {
                    //Get the name for the next decoder
                    String name = ebis[i].Type.Name;
                    // Numbers start at 1 and run over all interfaces regardless of type, so
                    // interfaces A, B, A become decoders 1, 2 and 3, and decoder 3 is the second
                    // entry in A's list.
                    Int32 decoderCount = i + 1;
                    DmxPortDescriptorSet ns = new DmxPortDescriptorSet { Name = name };

                    // Port identifiers and default display names are built from the decoder number
                    // and the type name; the limited port is a passive input and the actual port
                    // an active output.
                    ns.LimitedDataLengthOfData = new StringPortDescriptor(DmxEncoderController.PortDecoderLimited(decoderCount, name), DmxEncoderController.GetPortLimitOutputDefaultDisplayName(decoderCount, name), PortDirection.In, AllowedPortModes.Passive, DmxEncoderController.LimitOutputGroupName + decoderCount + DeviceTypeNameQualifierStart + name + DeviceTypeNameQualifierEnd, 1, 1);
                    ns.UnderlyingDataLengthOfData = new StringPortDescriptor(DmxEncoderController.PortDecoder(decoderCount, name), DmxEncoderController.GetPortActualOutputDefaultDisplayName(decoderCount, name), PortDirection.Out, AllowedPortModes.Active, DmxEncoderController.ActualOutputGroupName + decoderCount + DeviceTypeNameQualifierStart + name + DeviceTypeNameQualifierEnd, 1, 1);
                   
                    // As on load, only the limited-side string encoding sits in the limit-output
                    // group; the other five properties use the actual-output group.
                    ns.StringEncoding = new EnumBlockPropertyDescriptor<StringEncoding>(DmxEncoderController.PropertyDataEncoding(decoderCount), TorveRexStrings.SharedMemoryElementNames_StringEncoding, default(StringEncoding), WorkflowPropertyAccess.DesignTimeRuntimeReadable, DmxEncoderController.PropertyStringEncodingDescription + decoderCount, DmxEncoderController.LimitOutputGroupName + decoderCount + DeviceTypeNameQualifierStart + name + DeviceTypeNameQualifierEnd);
                    ns.ActualStringEncoding = new EnumBlockPropertyDescriptor<StringEncoding>(DmxEncoderController.PropertyActualDataEncoding(decoderCount), TorveRexStrings.SharedMemoryElementNames_StringEncoding, default(StringEncoding), WorkflowPropertyAccess.DesignTimeRuntimeReadable, DmxEncoderController.PropertyActualStringEncodingDescription + decoderCount, DmxEncoderController.ActualOutputGroupName + decoderCount + DeviceTypeNameQualifierStart + name + DeviceTypeNameQualifierEnd);
                    ns.LimitedAsciiData = new StringBlockPropertyDescriptor(DmxEncoderController.PropertyLimitedData(decoderCount), TorveRexStrings.SharedMemoryElementNames_LimitedDataAsActualValue, String.Empty, WorkflowPropertyAccess.DesignTimeRuntimeReadable, DmxEncoderController.PropertyLimitedValueDescription + decoderCount, DmxEncoderController.ActualOutputGroupName + decoderCount + DeviceTypeNameQualifierStart + name + DeviceTypeNameQualifierEnd);
                    ns.UnderlyingAsciiData = new StringBlockPropertyDescriptor(DmxEncoderController.PropertyActualData(decoderCount), TorveRexStrings.SharedMemoryElementNames_ActualValue, String.Empty, WorkflowPropertyAccess.DesignTimeRuntimeReadable, DmxEncoderController.PropertyActualValueDescription, DmxEncoderController.ActualOutputGroupName + decoderCount + DeviceTypeNameQualifierStart + name + DeviceTypeNameQualifierEnd);
                    ns.MaxQueueSize = new Int64BlockPropertyDescriptor(DmxEncoderController.PropertyMaximumQueueSize(decoderCount), TorveRexStrings.WorkflowModelDescriptors_UDP_MaxQeuedValues, 512L, WorkflowPropertyAccess.DesignTimeRuntimeReadable, DmxEncoderController.DescriptionMaxQueuedValues, DmxEncoderController.ActualOutputGroupName + decoderCount + DeviceTypeNameQualifierStart + name + DeviceTypeNameQualifierEnd);
                    ns.ResendQueueSize = new Int64BlockPropertyDescriptor(DmxEncoderController.PropertyResendQueueSize(decoderCount), TorveRexStrings.WorkflowModelDescriptors_UDP_ResendQueueSize, 500L, WorkflowPropertyAccess.DesignTimeRuntimeReadable, DmxEncoderController.DescriptionResendQueueSize, DmxEncoderController.ActualOutputGroupName + decoderCount + DeviceTypeNameQualifierStart + name + DeviceTypeNameQualifierEnd);

                    // Maximum queued values must be at least 1 and resend queue size at least 0;
                    // their defaults are 512 and 500.
                    ns.MaxQueueSize.AddAttributes(new BlockPropertyValueRangeAttribute(1L, Int64.MaxValue));
                    ns.ResendQueueSize.AddAttributes(new BlockPropertyValueRangeAttribute(0L, Int64.MaxValue));

                    // Each descriptor is queued for creation, and the set is registered in the
                    // collection and in the list for its type name.
                    addPt.Add(ns.LimitedDataLengthOfData);
                    addPt.Add(ns.UnderlyingDataLengthOfData);
                    addPr.Add(ns.StringEncoding);
                    addPr.Add(ns.ActualStringEncoding);
                    addPr.Add(ns.LimitedAsciiData);
                    addPr.Add(ns.UnderlyingAsciiData);
                    addPr.Add(ns.MaxQueueSize);
                    addPr.Add(ns.ResendQueueSize);

                    PortDescriptorSetAsciiCollection.Add(ns);

                    List<DmxPortDescriptorSet> srcList;
                    if(!PortDescriptorSetAsciiByNameDictionary.TryGetValue(name, out srcList))
                    {
                        srcList = new List<DmxPortDescriptorSet>();
                        PortDescriptorSetAsciiByNameDictionary.Add(name, srcList);
                    }
                    srcList.Add(ns);
                }
            }

            // Reassigned on both paths, so the view is refreshed even when nothing was rebuilt.
            PortDescriptorSets = PortDescriptorSetAsciiCollection.AsReadOnly();

            // When nothing was rebuilt these batches are empty.
            AddPorts(CreateDesignTimePorts(addPt));
            AddProperties(CreateDesignTimeProperties(addPr));
        }
    }
}
