/*
 * Keeps a design-time MultiDelay block's per-index items in step with its TriggerIndices property.
 * When the index list changes, the model compares it against the existing hold-time inputs,
 * removes every item of dropped indices and creates items for new ones. It then rebuilds the port
 * and input order: first the fixed ports captured at construction, then each index's items in list
 * order. Changing a started-enabled property adds or removes that index's started port, and a data
 * type change on a port or property is pushed to the value output and every value input. Display
 * names are carried over when an interchangeable input switches between port and property.
 */
using SympholightCore.Workflow.Model;
using System;
using System.Linq;
using System.Collections.Generic;
using SympholightCore.Workflow.Model.DataTypes;
using SympholightCore.Workflow.Model.Descriptors;

namespace SympholightCore.Workflow.Blocks.Misc.Model
{
    internal sealed class MultiDelayBlockModel : DesignTimeBlock
    {
        /// <summary>
        /// Display names saved while an interchangeable input switches content, keyed by the input
        /// object and removed once restored.
        /// </summary>
        private readonly Dictionary<object, string> originalDisplayNames;
        /// <summary>
        /// Ports present before any trigger index items exist; they always come first in the order
        /// set by HandleTriggerIndicesPropertyChanged.
        /// </summary>
        private readonly List<IDesignTimePort> fixedPorts;
        public MultiDelayBlockModel(IDesignTimeWorkflowModel workflowModel,
            double x,
            double y,
            Guid ownerId,
            Guid containerId,
            WorkflowScheduleModes scheduleMode,
            Guid id)
            : base(
                workflowModel,
                MultiDelayBlock.Type,
                x,
                y,
                ownerId,
                containerId,
                scheduleMode,
                id, 80)
        {
            // Taken before SetPropertyValue below, so the snapshot holds only the ports created by
            // the base constructor.
            fixedPorts = new List<IDesignTimePort>(Ports);
            originalDisplayNames = new Dictionary<object, string>();

            // Default of three trigger indices, 0, 1 and 2; their items come from
            // HandleTriggerIndicesPropertyChanged, which OnPropertyChanged calls for this
            // property.
            SetPropertyValue(MultiDelayBlock.TriggerIndices, new[] { 0, 1, 2 });
        }

        protected override void OnPropertyChanged(IDesignTimeBlockProperty property)
        {
            base.OnPropertyChanged(property);


            // Returns after handling, so the trigger index list is not also tested against the
            // started-enabled prefix.
            if (property.Descriptor == MultiDelayBlock.TriggerIndices)
            {
                HandleTriggerIndicesPropertyChanged((IReadOnlyList<int>)((IDesignTimeBlockProperty<int[]>)property).Value);
                return;
            }

            // Identifiers such as "StartedEnableIndex_5" belong to started-enabled properties; the
            // text after the prefix is the index.
            if (property.Descriptor.Identifier.StartsWith(MultiDelayBlock.StartedEnabledIndexPrefix, StringComparison.Ordinal))
            {
                // Get this index
                string indexString = property.Descriptor.Identifier.Substring(MultiDelayBlock.StartedEnabledIndexPrefix.Length);

                // If the Enabled property was changed to true then we must add a started output port
                // Otherwise we must remove the started output port
                if (((IDesignTimeBlockProperty<bool>)property).Value)
                {
                    // Get the start index
                    int startIndex = int.Parse(indexString);

                    // Get the hold time input
                    var holdTime = FindInputByIdentifier(MultiDelayBlock.CreateHoldTimeInputDescriptorIdentifier(startIndex));
                    // Strips "_HoldTime" off the hold-time input's current display name, so
                    // "MultiDelay_5_HoldTime" yields "MultiDelay_5" and the new port shows as
                    // "MultiDelay_5_Started".
                    var startedPortDescriptorName = holdTime.Displayname.Substring(0, holdTime.Displayname.Length - MultiDelayBlock.HoldTimeDisplayNamePostfix.Length);

                    var startedPortDescriptor = MultiDelayBlock.CreateStartedPortDescriptor(startIndex, startedPortDescriptorName);

                    var newPort = CreateDesignTimePorts(new List<IPortDescriptor>() { startedPortDescriptor });

                    // Places the new port before the first existing started port with a higher
                    // index, keeping started ports in ascending order; with StartIndex_0 and
                    // StartIndex_7 present, enabling 3 inserts before StartIndex_7, and if none is
                    // higher the port is appended.
                    bool inserted = false;
                    for (int i = 0; i < Ports.Count; i++)
                    {
                        if (Ports[i].PortDescriptor.Identifier.StartsWith(MultiDelayBlock.StartedIndexPrefix, StringComparison.Ordinal))
                        {
                            string indexValueString = Ports[i].PortDescriptor.Identifier.Substring(MultiDelayBlock.StartedIndexPrefix.Length);
                            int indexValue = int.Parse(indexValueString);
                            if (indexValue > startIndex)
                            {
                                InsertPort(i, newPort[0]);
                                inserted = true;
                                break;
                            }
                        }
                    }

                    // We need to add it at the end
                    if (!inserted)
                    {
                        AddPorts(newPort);
                    }
                }
                else
                {
                    // We must remove the Started port that is associated with this property
                    IDesignTimePort portToRemove = GetPort(MultiDelayBlock.StartedIndexPrefix + indexString);
                    RemovePorts(new List<IDesignTimePort>() { portToRemove });
                }
            }
        }

        /// <summary>
        /// Whatever data port changes type, the new type is passed on to the value output and all
        /// value inputs.
        /// </summary>
        protected override void OnPortDataTypeChanged(IDesignTimeDataPort port)
        {
            base.OnPortDataTypeChanged(port);

            HandleValueOutPortPropertyChanged(port.CurrentDataType);
        }

        /// <summary>
        /// The same happens when a property changes data type, e.g. a value input whose current
        /// content is its property.
        /// </summary>
        protected override void OnPropertyDataTypeChanged(IDesignTimeBlockProperty property)
        {
            base.OnPropertyDataTypeChanged(property);

            HandleValueOutPortPropertyChanged(property.CurrentDataType);
        }
        /// <summary>
        /// Saves the display name before the content is swapped; the indexer write means a repeated
        /// change overwrites the earlier entry.
        /// </summary>
        protected override void OnInterchangeableInputTypeIsChanging(IDesignTimeInterchangeableInput interchangeableInput, object newValue)
        {
            base.OnInterchangeableInputTypeIsChanging(interchangeableInput, newValue);

            // Get the original display name
            originalDisplayNames[interchangeableInput] = interchangeableInput.Displayname;
        }

        /// <summary>
        /// Copies the saved name onto the new content, so the input keeps its name whether shown as
        /// port or property, then removes the entry.
        /// </summary>
        protected override void OnInterchangeableInputTypeChanged(IDesignTimeInterchangeableInput interchangeableInput, IInterchangeableInputContent oldContent)
        {
            base.OnInterchangeableInputTypeChanged(interchangeableInput, oldContent);

            if (originalDisplayNames.TryGetValue(interchangeableInput, out string oldDisplayName))
            {
                interchangeableInput.CurrentContent.DisplayName = oldDisplayName;
                originalDisplayNames.Remove(interchangeableInput);
            }
        }

        /// <summary>
        /// Sets one data type on ValueOut and on the current content of every input whose
        /// identifier starts with the value prefix, casting the content to a data port or a block
        /// property depending on which is active.
        /// </summary>
        private void HandleValueOutPortPropertyChanged(SympholightCore.Workflow.Model.DataTypes.IBlockDataType currentType)
        {
            var outPort = (IDesignTimeDataPort)GetPort(MultiDelayBlock.ValueOutPort);
            outPort.CurrentDataType = currentType;

            for (int i = 0; i < InterchangeableInputs.Count; i++)
            {
                var interchangableInput = InterchangeableInputs[i];
                if (interchangableInput.InputDescriptor.Identifier.StartsWith(MultiDelayBlock.InputValueIndexPrefix, StringComparison.Ordinal))
                {
                    if (interchangableInput.CurrentContentType == InterchangeableInputType.Port)
                    {
                        ((IDesignTimeDataPort)interchangableInput.CurrentContent).CurrentDataType = currentType;
                    }
                    else
                    {
                        ((IDesignTimeBlockProperty)interchangableInput.CurrentContent).CurrentDataType = currentType;
                    }
                }
            }
        }

        /// <summary>
        /// Works in four steps: find listed indices that have no hold-time input, find hold-time
        /// inputs whose index is no longer listed, remove and then add the full item sets for those
        /// indices, and finally reorder everything.
        /// </summary>
        private void HandleTriggerIndicesPropertyChanged(IReadOnlyList<int> myTriggerIndices)
        {
            List<int> indicesToRemove = new List<int>();
            List<int> indicesToAdd = new List<int>();

            // Search for new indices so we can create the ports and the properties associated with them
            for (int i = 0; i < myTriggerIndices.Count; i++)
            {
                // An index counts as present when some hold-time input parses to it; the hold-time
                // input stands for that index's whole item set.
                bool found = false;
                for (int j = 0; j < InterchangeableInputs.Count; j++)
                {
                    // We only want to search the holdTime properties
                    if (InterchangeableInputs[j].Identifier.StartsWith(MultiDelayBlock.HoldTimeIndexPrefix, StringComparison.Ordinal))
                    {
                        var keyValue = MultiDelayBlock.GetIndexFromHoldTimeInputDescriptorIdentifier(InterchangeableInputs[j].Identifier);
                        if (keyValue == myTriggerIndices[i])
                        {
                            found = true;
                            break;
                        }
                    }
                }

                if (!found)
                {
                    indicesToAdd.Add(myTriggerIndices[i]);
                    continue;
                }
            }

            // If there are any removed indices, then lets go find the associated properties and port then delete them
            for (int i = 0; i < InterchangeableInputs.Count; i++)
            {
                // Only hold-time inputs are checked; for each one whose index is no longer listed,
                // all five items of that index are removed below.
                if (InterchangeableInputs[i].Identifier.StartsWith(MultiDelayBlock.HoldTimeIndexPrefix, StringComparison.Ordinal))
                {
                    var keyValue = MultiDelayBlock.GetIndexFromHoldTimeInputDescriptorIdentifier(InterchangeableInputs[i].Identifier);
                    if (myTriggerIndices.Contains(keyValue) == false)
                    {
                        indicesToRemove.Add(keyValue);
                    }
                }
            }

            // Remove items
            if (indicesToRemove.Count > 0)
            {
                // Matching items are gathered first and then removed in three batches, one per
                // kind.
                List<IDesignTimePort> portsToRemove = new List<IDesignTimePort>();
                List<IDesignTimeInterchangeableInput> interchangibleInputsToRemove = new List<IDesignTimeInterchangeableInput>();
                List<IDesignTimeBlockProperty> propertiesToRemove = new List<IDesignTimeBlockProperty>();

                for (int i = 0; i < indicesToRemove.Count; i++)
                {
                    portsToRemove.Add(FindPortByIdentifier(MultiDelayBlock.CreateStatePortDescriptorIdentifier(indicesToRemove[i])));
                    portsToRemove.Add(FindPortByIdentifier(MultiDelayBlock.CreateStartedPortDescriptorIdentifier(indicesToRemove[i])));
                    interchangibleInputsToRemove.Add(FindInputByIdentifier(MultiDelayBlock.CreateHoldTimeInputDescriptorIdentifier(indicesToRemove[i])));
                    interchangibleInputsToRemove.Add(FindInputByIdentifier(MultiDelayBlock.CreateValueInputDescriptorIdentifier(indicesToRemove[i])));
                    propertiesToRemove.Add(FindPropertyByIdentifier(MultiDelayBlock.CreateStartedEnabledPropertyDescriptorIdentifier(indicesToRemove[i])));
                }

                RemovePorts(portsToRemove);
                RemoveInterchangeableInputs(interchangibleInputsToRemove);
                RemoveProperties(propertiesToRemove);
            }

            // Add items
            if (indicesToAdd.Count > 0)
            {
                // Each new index gets two ports (state, and started named "MultiDelay_" plus the
                // index), two interchangeable inputs (hold time and value) and one started-enabled
                // property; these are created as design-time objects and added in batches.
                List<IPortDescriptor> portDescriptors = new List<IPortDescriptor>();
                List<InterchangeableInputDescriptor> inputDescriptors = new List<InterchangeableInputDescriptor>();
                List<BlockPropertyDescriptor> propertyDescriptors = new List<BlockPropertyDescriptor>();

                for (int i = 0; i < indicesToAdd.Count; i++)
                {
                    portDescriptors.Add(MultiDelayBlock.CreateStatePortDescriptor(indicesToAdd[i]));
                    portDescriptors.Add(MultiDelayBlock.CreateStartedPortDescriptor(indicesToAdd[i], "MultiDelay_" + indicesToAdd[i]));
                    inputDescriptors.Add(MultiDelayBlock.CreateHoldTimeInputDescriptor(indicesToAdd[i]));
                    inputDescriptors.Add(MultiDelayBlock.CreateValueInputDescriptor(indicesToAdd[i]));
                    propertyDescriptors.Add(MultiDelayBlock.CreateStartedEndabledPropertyDescriptor(indicesToAdd[i]));
                }

                var newPorts = CreateDesignTimePorts(portDescriptors);
                AddPorts(newPorts);

                var newInputs = CreateDesignTimeInterchangableInputs(inputDescriptors);
                AddInterchangeableInputs(newInputs);

                var newProperties = CreateDesignTimeProperties(propertyDescriptors);
                AddProperties(newProperties);
            }
            
            // We need a dictionary of addedPorts and inputs that represent each key so we can order them correctly.
            var added = new Dictionary<int, Tuple<List<IDesignTimePort>, List<IDesignTimeInterchangeableInput>>>();

            // Fill out the added
            for (int i = 0; i < myTriggerIndices.Count; ++i)
            {
                // Keyed by position in the list, not by index value, so the final order follows
                // the list; for [2, 0] the ports after the fixed ones become StateIndex_2,
                // StartIndex_2, StateIndex_0, StartIndex_0.
                int key = myTriggerIndices[i];
                var pairs = new Tuple<List<IDesignTimePort>, List<IDesignTimeInterchangeableInput>>(new List<IDesignTimePort>(), new List<IDesignTimeInterchangeableInput>());
                added[i] = pairs;

                // Get all the named ports with this index, we start with the fixed ones (state and input)
                var statePort = FindPortByIdentifier(MultiDelayBlock.CreateStatePortDescriptorIdentifier(key));
                var startedPort = FindPortByIdentifier(MultiDelayBlock.CreateStartedPortDescriptorIdentifier(key));
                var holdTime = FindInputByIdentifier(MultiDelayBlock.CreateHoldTimeInputDescriptorIdentifier(key));
                var valueInput = FindInputByIdentifier(MultiDelayBlock.CreateValueInputDescriptorIdentifier(key));

                // Items that cannot be found are skipped, such as a started port removed because
                // its started-enabled property is false.
                if (statePort != null)
                {
                    pairs.Item1.Add(statePort);
                }

                if (startedPort != null)
                {
                    pairs.Item1.Add(startedPort);
                }

                if (holdTime != null)
                {
                    pairs.Item2.Add(holdTime);
                }

                if (valueInput != null)
                {
                    pairs.Item2.Add(valueInput);
                }
            }

            // Fixed ports go first and each position's ports follow; the input list starts empty.
            var unorderedPorts = new List<IDesignTimePort>(fixedPorts);
            var unorderedInputs = new List<IDesignTimeInterchangeableInput>();
            // Now add them back in the correct order
            for (int i = 0; i < added.Count; ++i)
            {
                var pair = added[i];
                unorderedPorts.AddRange(pair.Item1);
                unorderedInputs.AddRange(pair.Item2);
            }

            // Now change the order
            ChangePortOrder(unorderedPorts);
            // Both orders are applied after all removals and additions, so items added above also
            // take their list position.
            ChangeInterchangeableInputOrder(unorderedInputs);
        }
    }
}
