/*
 * Migrates a version 5 workflow model to version 6 in place. On pulse waveform, counter, internal
 * counter and circadian ramp blocks, one named input port becomes the shared event input port and
 * the connections into it are repointed. A pulse mode property is added if the block lacks one,
 * and when pulse mode is true every input port on the block is made active. ToggleMode does all of
 * this for each matching block.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using SympholightCore.Workflow.Blocks.Misc;
using SympholightCore.Workflow.Blocks.Misc.DynamicSignal;
using SympholightCore.Workflow.Blocks.Misc.Model;
using SympholightCore.Workflow.Model.Descriptors;
using SympholightCore.Workflow.Model;
using Torverex.Contracts.Internal.ShowManagement.Persistence;

namespace SympholightCore.ShowManagement.Persistence.WorkflowModel
{
    /// <summary>
    /// This is the persistent workflow model updater for version 5 to version 6.
    /// </summary>
    public sealed class PersistentWorkflowModelUpdater5To6 : IPersistentModelUpdater
    {
        /// <inheritdoc />
        public PersistentWorkflowModelUpdater5To6()
        {
        }

        /// <inheritdoc />
        public Type GetPersistentModelType()
        {
            return typeof(PersistentWorkflowModel);
        }

        /// <inheritdoc />
        public ReadOnlyCollection<int> GetSupportedPreviousVersions()
        {
            // Only a version 5 model is accepted.
            return new List<int> { 5 }.AsReadOnly();
        }

        /// <inheritdoc />
        public IPersistentModel UpdateModel(IPersistentModel previousModel, IList<IPersistentModel> allModels)
        {
            // Other model types or versions are returned unchanged, and a matching model is
            // changed in place without a copy.
            var model = previousModel as PersistentWorkflowModel;
            if (model == null || previousModel.Version != 5)
            {
                return previousModel;
            }

            var updatedModel = model;
            updatedModel.Version = 6;

            foreach (var block in updatedModel.Blocks)
            {
                if (block.Type.Equals(PulseWaveformBlock.Type.Identifier))
                {
                    // The pulse waveform block passes true, so a pulse mode property created for
                    // it is always true. The other block types pass false, so their value depends
                    // on connections and passive inputs.
                    ToggleMode(updatedModel, block, PulseWaveformBlock.Gate.Identifier,
                        PulseWaveformBlock.Gate.DisplayName, true);
                }
                else if (block.Type.Equals(CounterBlock.Type.Identifier))
                {
                    ToggleMode(updatedModel, block, CounterBlock.Resettrigger.Identifier,
                        CounterBlock.Resettrigger.DisplayName, false);
                }
                else if (block.Type.Equals(InternalCounterBlock.Type.Identifier))
                {
                    ToggleMode(updatedModel, block, InternalCounterBlock.Resettrigger.Identifier,
                        InternalCounterBlock.Resettrigger.DisplayName, false);
                }
                else if (block.Type.Equals(CircadianRampBlock.Type.Identifier))
                {
                    ToggleMode(updatedModel, block, CircadianRampBlock.Trigger.Identifier,
                        CircadianRampBlock.Trigger.DisplayName, false);
                }
            }

            return updatedModel;
        }

        /// <summary>
        /// Converts the given input port into the event input port and, if pulse mode is on, sets all input ports to active mode.
        /// </summary>
        private static void ToggleMode(PersistentWorkflowModel wfModel, PersistentWorkflowBlock block,
            string identifier, string displayName = null, bool addedProperty = false)
        {
            // Only the first input port with the given identifier is used. If the block has none,
            // it is left completely unchanged and gets no pulse mode property.
            var inPAssive = block.Ports.Find(e =>
                e.Direction == PortDirection.In && e.Identifier.Equals(identifier));

            if (inPAssive != null)
            {
                // The port loses its old identifier and display name. When displayName is left at
                // its default, the display name becomes null.
                inPAssive.Identifier = BlockEventInputDescriptor.EventInput.Identifier;
                inPAssive.Mode = PortMode.Active;
                inPAssive.Type = PortClass.EventPort;
                inPAssive.DisplayName = displayName;

                // Every connection into the old port identifier on this block is repointed, and
                // any such connection forces a newly added pulse mode to true.
                foreach (var conn in wfModel.Connections)
                {
                    if (conn.InBlockId == block.Id && conn.InPortIdentifier.Equals(identifier))
                    {
                        conn.InPortIdentifier = BlockEventInputDescriptor.EventInput.Identifier;
                        addedProperty = true;
                    }
                }

                // An existing property counts only when both its identifier and its value type
                // match the pulse mode descriptor.
                var prop = block.Properties.Find(e =>
                    e.Identifier.Equals(BlockEventInputDescriptor.PulseMode.Identifier) &&
                    e.ValueType == BlockEventInputDescriptor.PulseMode.Type.Name);

                if (prop == null)
                {
                    // The converted port was just set to active, so only other passive input
                    // ports, or passive port inputs among the interchangeable inputs, count here.
                    var hasAsPP = block.Ports.Exists(e =>
                            (e.Direction == PortDirection.In && e.Mode == PortMode.Passive))
                        || block.InterchangeableInputs.Exists(e =>
                            (e.Type == InterchangeableInputType.Port && e.Port.Mode == PortMode.Passive));

                    // The property is inserted at the front. For example, an unconnected counter
                    // reset port on a block that still has a passive data input gives False.
                    block.Properties.Insert(0, new PersistentWorkflowProperty
                    {
                        Identifier = BlockEventInputDescriptor.PulseMode.Identifier,
                        ValueType = BlockEventInputDescriptor.PulseMode.Type.Name,
                        Value = addedProperty || !hasAsPP
                            ? bool.TrueString
                            : bool.FalseString
                    });

                    prop = block.Properties[0];
                }

                //If There is Pulse Mode property, Change all the input ports to active.
                if (prop.Value.Equals(bool.TrueString))
                {
                    foreach (var p in block.Ports)
                    {
                        // The flag test also accepts a direction value that includes In among
                        // other bits. Null entries are skipped.
                        if (p == null || (p.Direction & PortDirection.In) != PortDirection.In)
                        {
                            continue;
                        }

                        p.Mode = PortMode.Active;
                    }

                    foreach (var inputPort in block.InterchangeableInputs)
                    {
                        // Only interchangeable inputs of port type carry a port whose mode can be
                        // set.
                        if (inputPort.Type != InterchangeableInputType.Port)
                        {
                            continue;
                        }

                        var port = inputPort.Port;
                        if (port != null)
                        {
                            port.Mode = PortMode.Active;
                        }
                    }
                }
            }
        }
    }
}
