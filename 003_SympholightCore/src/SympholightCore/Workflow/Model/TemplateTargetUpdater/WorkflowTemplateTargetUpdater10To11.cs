/*
 * Migrates a persisted workflow template from model version 10 to 11 by replacing each legacy
 * ElementVectorReducer block. UpdateTemplate walks the blocks and hands each legacy one to
 * UpdateElementVectorReducer. That method first asks ConvertToIntElementVectorReducer to move the
 * block's incoming connections onto another block already of the ElementVectorReducerInterpreter
 * type. If the move succeeds, the legacy block is queued for removal; otherwise it is turned into
 * such a block in place. Queued blocks are removed only after the walk ends.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using SympholightCore.Blocks;
using SympholightCore.ShowManagement.Persistence.WorkflowModel;
using SympholightCore.Workflow.Persistence;

namespace SympholightCore.Workflow.Model.TemplateTargetUpdater
{
    public class WorkflowTemplateTargetUpdater10To11 : IPersistentWorkflowTemplateUpdater
    {
        /// <summary>
        /// The logger is named after the declaring type, which is found through the current stack
        /// frame.
        /// </summary>
        private readonly log4net.ILog logger = log4net.LogManager.GetLogger(new StackFrame(false).GetMethod().DeclaringType);

        public ReadOnlyCollection<int> GetSupportedWorkflowModelVersions()
        {
            return new List<int>() { 10 }.AsReadOnly();
        }

        public ReadOnlyCollection<int> GetSupportedWorkflowTemplateVersions()
        {
            return new List<int>() { 0 }.AsReadOnly();
        }

        /// <summary>
        /// Returns false and changes nothing unless the template is a PersistentWorkflowTemplate at
        /// model version 10 and template version 0. Otherwise it returns true, even when no legacy
        /// block is present.
        /// </summary>
        public bool UpdateTemplate(ref IPersistentWorkflowTemplate previousTemplate)
        {
            var previousPersistentTemplate = previousTemplate as PersistentWorkflowTemplate;
            if (previousPersistentTemplate == null || (previousPersistentTemplate.TargetWorkflowModelVersion != 10 || previousPersistentTemplate.PersistentWorkflowTemplateVersion != 0))
            {
                return false;
            }

            // The version is raised before any block is touched.
            previousPersistentTemplate.TargetWorkflowModelVersion = 11;

            List<PersistentWorkflowBlock> elementsToRemove = new List<PersistentWorkflowBlock>();
            // Blocks converted earlier in this loop already carry the new type, so a later legacy
            // block can merge its connections into one of them.
            foreach (PersistentWorkflowBlock block in previousTemplate.Blocks)
            {
                if (block.Type.Equals("Torverex::Workflow::ElementVectorReducer"))
                {
                    UpdateElementVectorReducer(previousTemplate, block, ref elementsToRemove);
                }
            }

            // Removal is deferred so the Blocks collection is not changed while the loop above
            // enumerates it.
            foreach (PersistentWorkflowBlock block in elementsToRemove)
            {
                previousTemplate.Blocks.Remove(block);
            }

            return true;
        }

        private void UpdateElementVectorReducer(IPersistentWorkflowTemplate parent, PersistentWorkflowBlock block, ref List<PersistentWorkflowBlock> blocksToRemove)
        {
            var controlledBlock = block;
            // Picks the first other block of the new reducer type, or null. The Id check keeps the
            // block from matching itself.
            PersistentWorkflowBlock tos2AConv = parent.Blocks.FirstOrDefault((PersistentWorkflowBlock pwb) => pwb.Id != controlledBlock.Id && pwb.Type == ElementVectorReducerInterpreter.Identifier);
            var isIntElementVectorReducer = ConvertToIntElementVectorReducer(parent, block, tos2AConv);

            // connections were moved to the existing element vector reducer, the block is no longer needed
            if (isIntElementVectorReducer)
            {
                blocksToRemove.Add(block);
                return;
            }

            // Reached when a converter exists but ConvertToIntElementVectorReducer refused the
            // merge, so the block is kept and its TargetId is cleared.
            if (tos2AConv != null)
            {
                block.TargetId = String.Empty;
                logger.Info(String.Format("Element Vector Reducer [{0}] was used by converter [{1}]. The element vector reducer has been converted to a real one instead of removing it.", block.Id, tos2AConv.Id));
            }

            // block stays, changes to real element vector reducer
            block.Properties.Clear();
            // The block's properties have just been dropped, and here its type is switched, so it
            // keeps its id, ports and connections under the new type.
            block.Type = ElementVectorReducerInterpreter.Identifier;
            // Only the first port named mode is removed, because the method returns right after
            // it. If no such port exists, the ports stay as they are.
            for (int i = 0; i < block.Ports.Count; i++)
            {
                if (block.Ports[i].Identifier == "mode")
                {
                    block.Ports.RemoveAt(i);
                    return;
                }
            }
        }

        /// <summary>
        /// Returns false without changing anything unless converter is non-null and of the new
        /// type, and control is still of the legacy type.
        /// </summary>
        private static bool ConvertToIntElementVectorReducer(IPersistentWorkflowTemplate parent, PersistentWorkflowBlock control, PersistentWorkflowBlock converter)
        {
            var controlledBlock = control;
            var controlledConverter = converter;
            if (controlledConverter == null || controlledConverter.Type != ElementVectorReducerInterpreter.Identifier || controlledBlock.Type != "Torverex::Workflow::ElementVectorReducer")
            {
                return false;
            }

            // inConnections end at the legacy block, while outConnections are those already ending
            // at the converter.
            var inConnections = parent.Connections.FindAll(pwc => pwc.InBlockId == controlledBlock.Id);
            var outConnections = parent.Connections.FindAll(pwc => pwc.InBlockId == controlledConverter.Id);

            var inConnections2 = new List<PersistentWorkflowConnection>(inConnections.Count);
            foreach (var inConnection in inConnections)
            {
                var controlledInConnection = inConnection;
                PersistentWorkflowConnection existingConnection = outConnections.Find(pwc => pwc.InPortIdentifier == controlledInConnection.InPortIdentifier);
                // A connection is compatible when the converter has no connection on that input
                // port, or has one whose SignalFlagIdSpecified matches. Example: the legacy block
                // has connections on ports a and b, and the converter already holds one on a with
                // a different SignalFlagIdSpecified. Then 1 of 2 is compatible and the result is
                // false.
                if (existingConnection == null || existingConnection.SignalFlagIdSpecified == controlledInConnection.SignalFlagIdSpecified)
                {
                    inConnections2.Add(inConnection);
                }
            }

            // Any incompatible connection aborts the whole merge before a single connection is
            // moved.
            if (inConnections2.Count != inConnections.Count)
            {
                return false;
            }

            // Only InBlockId changes, so each connection keeps its port identifiers and signal
            // flag.
            foreach (var inConnection in inConnections)
            {
                inConnection.InBlockId = controlledConverter.Id;
            }
            return true;
        }
    }
}
