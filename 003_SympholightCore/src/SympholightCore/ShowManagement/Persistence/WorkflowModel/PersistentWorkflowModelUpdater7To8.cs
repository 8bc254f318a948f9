/*
 * Migrates a version 7 workflow model to version 8 in place. Custom ramp blocks lose the ramp
 * function interchangeable input, whether it was stored as a port or a property, and all
 * connections into that identifier are removed. Circadian ramp blocks get a stepped transition
 * property, the loop on play property of sfx player blocks is retyped as bool, and blocks of the
 * old diagnostics type are converted to the current diagnostics block.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using SympholightCore.Workflow.Blocks.Misc;
using SympholightCore.Workflow.Blocks.Misc.DynamicSignal;
using SympholightCore.Workflow.Blocks.Misc.Model;
using Torverex.Contracts.Internal.ShowManagement.Persistence;
using Torverex.Contracts.Workflow;

namespace SympholightCore.ShowManagement.Persistence.WorkflowModel
{
    /// <summary>
    /// This is the persistent workflow model updater for version 7 to version 8.
    /// </summary>
    public sealed class PersistentWorkflowModelUpdater7To8 : IPersistentModelUpdater
    {
        /// <inheritdoc />
        public PersistentWorkflowModelUpdater7To8()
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
            // Only a version 7 model is accepted. Any other model is returned unchanged by
            // UpdateModel.
            return new List<int> {7}.AsReadOnly();
        }

        /// <inheritdoc />
        public IPersistentModel UpdateModel(IPersistentModel previousModel, IList<IPersistentModel> allModels)
        {
            var model = previousModel as PersistentWorkflowModel;
            if (model == null || previousModel.Version != 7)
            {
                return previousModel;
            }

            var updatedModel = model;
            updatedModel.Version = 8;

            foreach (PersistentWorkflowBlock block in updatedModel.Blocks)
            {
                if (block.Type.Equals(CustomRampBlock.Type.Identifier))
                {
                    PersistentWorkflowInterchangeableInput interchangable = null;
                    // The first candidate whose port or property carries the ramp function
                    // identifier is removed, and no others.
                    for (int i = 0; i < block.InterchangeableInputs.Count; ++i)
                    {
                        PersistentWorkflowInterchangeableInput candidate = block.InterchangeableInputs[i];

                        //when the value was a port;
                        if (candidate.Port != null && candidate.Port.Identifier == CustomRampBlock.RAMPFUNCIDENTIFIER)
                        {
                            interchangable = candidate;
                            break;
                        }

                        //when the value was a property
                        if (candidate.Property != null &&
                            candidate.Property.Identifier == CustomRampBlock.RAMPFUNCIDENTIFIER)
                        {
                            interchangable = candidate;
                            break;
                        }
                    }

                    if (interchangable != null)
                    {
                        block.InterchangeableInputs.Remove(interchangable);
                    }
                }
                else if (block.Type.Equals(CircadianRampBlock.Type.Identifier))
                {
                    // The property is appended without checking for one already present.
                    block.Properties.Add(new PersistentWorkflowProperty
                    {
                        Identifier = CircadianRampBlock.Circadiantransition,
                        Value = CircadianRampBlock.STEPPED_CIRCADIANRAMP,
                        ValueType = CircadianRampBlock.STRING_TYPE,
                    });
                }
                else if (block.Type.Equals(SfxPlayerBlock.Type.Identifier))
                {
                    for (int i = 0; i < block.Properties.Count; ++i)
                    {
                        if (block.Properties[i].Identifier.Equals(SfxPlayerBlock.LOOP_ON_PLAY.Identifier))
                        {
                            // Only the value type of the first matching property changes. Its
                            // stored value text stays as it was.
                            block.Properties[i].ValueType = typeof(bool).Name;
                            break;
                        }
                    }
                }
                else if (block.Type.Equals(ShowfileDiagnosticsBlock.oldShowfileDiagnosticBlock))
                {
                    ConvertShowfileDiagnosticBlock(block);
                }
            }

            List<PersistentWorkflowConnection> connectionsToRemove = new List<PersistentWorkflowConnection>();
            foreach (PersistentWorkflowConnection conn in updatedModel.Connections)
            {
                // Connections are matched only by input port identifier, so any block's input with
                // that identifier loses its connection. They are collected first and removed
                // afterwards.
                if (conn.InPortIdentifier == CustomRampBlock.RAMPFUNCIDENTIFIER)
                {
                    connectionsToRemove.Add(conn);
                }
            }

            //remove the connection
            if (connectionsToRemove.Count > 0)
            {
                for (int i = 0; i < connectionsToRemove.Count; ++i)
                {
                    updatedModel.Connections.Remove(connectionsToRemove[i]);
                }

                connectionsToRemove.Clear();
            }

            return updatedModel;
        }

        /// <summary>
        /// Switches the block to the current diagnostics type and fixes property value types while
        /// leaving the values as they are. The sleep time property is checked first, so it gets its
        /// descriptor type even if its identifier also contains the Ep text. Every other property
        /// containing the Ep text becomes bool.
        /// </summary>
        private void ConvertShowfileDiagnosticBlock(PersistentWorkflowBlock block)
        {
            block.Type = ShowfileDiagnosticsBlock.Type.Identifier;
            foreach (PersistentWorkflowProperty prop in block.Properties)
            {
                if (prop.Identifier.Equals(ShowfileDiagnosticsBlock.Sleeptime.Identifier))
                {
                    prop.ValueType = ShowfileDiagnosticsBlock.Sleeptime.Type.Name;
                }
                else if (prop.Identifier.Contains(ShowfileDiagnosticsBlock.EpPropIdentifier))
                {
                    prop.ValueType = typeof(bool).Name;
                }
            }
        }
    }
}
