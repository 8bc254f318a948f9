/*
 * Migrates a persisted workflow model from version 8 straight to 10. Block types are compared with
 * the identifiers from UTB, ETB, WUB and RUB. For each matching block, the one Boolean property
 * named by that type's descriptor is set to a fixed value, or appended as false when the block
 * lacks it. Models of another type or version are returned unchanged.
 */
using System;
using System.Collections.Generic;
using Torverex.Base.Persistence;
using SympholightCore.ShowManagement.Persistence.WorkflowModel;
using SympholightCore.Workflow.Model.Descriptors;

namespace A
{
    
    internal class WorkflowModelUpdater8To10 : IPersistentModelUpdater
    {
        public WorkflowModelUpdater8To10()
        {
        }

        public Type GetPersistentModelType()
        {
            return typeof(PersistentWorkflowModel);
        }

        public System.Collections.ObjectModel.ReadOnlyCollection<int> GetSupportedPreviousVersions()
        {
            return new List<int> { 8 }.AsReadOnly();
        }

        public IPersistentModel UpdateModel(IPersistentModel previousModel, IList<IPersistentModel> allModels)
        {
            PersistentWorkflowModel workflowModel = previousModel as PersistentWorkflowModel;
            if (workflowModel == null || previousModel.Version != 8)
            {
                return previousModel;
            }

            // The version moves up by two in one step; this updater never leaves a model at 9.
            workflowModel.Version = 10;

            foreach (PersistentWorkflowBlock block in workflowModel.Blocks)
            {
                bool valueSet;
                // The four checks are separate ifs rather than else-ifs, so a block type matching
                // more than one identifier has each property handled in turn.
                if (block.Type.Equals(UTB.H.Identifier))
                {
                    SetPropertyValue(block, UTB.bgi.Identifier, out valueSet);
                    // A property the block already had gets the value EHC.H(152343); only a
                    // missing property is added with the value false.
                    if (!valueSet)
                    {
                        AddFalseProperty(block, UTB.bgi);
                    }
                }

                if (block.Type.Equals(ETB.H.Identifier))
                {
                    SetPropertyValue(block, ETB.bfu.Identifier, out valueSet);
                    if (!valueSet)
                    {
                        AddFalseProperty(block, ETB.bfu);
                    }
                }

                if (block.Type.Equals(WUB.H.Identifier))
                {
                    SetPropertyValue(block, WUB.beu.Identifier, out valueSet);
                    if (!valueSet)
                    {
                        AddFalseProperty(block, WUB.beu);
                    }
                }

                if (block.Type.Equals(RUB.H.Identifier))
                {
                    SetPropertyValue(block, RUB.bfb.Identifier, out valueSet);
                    if (!valueSet)
                    {
                        AddFalseProperty(block, RUB.bfb);
                    }
                }
            }

            return workflowModel;
        }

        /// <summary>
        /// A null descriptor adds nothing. ValueType is the descriptor's Type turned into text with
        /// ToString, and Value is the text of false.
        /// </summary>
        private static void AddFalseProperty(PersistentWorkflowBlock block, BoolBlockPropertyDescriptor descriptor)
        {
            if (descriptor != null)
            {
                PersistentWorkflowProperty property = new PersistentWorkflowProperty
                {
                    ValueType = descriptor.Type.ToString(),
                    Identifier = descriptor.Identifier,
                    Value = bool.FalseString
                };

                block.Properties.Add(property);
            }
        }

        /// <summary>
        /// Only the first property whose Identifier equals the given one is changed before the loop
        /// stops. valueSet tells the caller whether any match existed.
        /// </summary>
        private static void SetPropertyValue(PersistentWorkflowBlock block, string propertyIdentifier, out bool valueSet)
        {
            valueSet = false;
            for (int i = 0; i < block.Properties.Count; ++i)
            {
                if (block.Properties[i].Identifier.Equals(propertyIdentifier))
                {
                    block.Properties[i].Value = EHC.H(152343);
                    valueSet = true;
                    break;
                }
            }
        }
    }
}
