/*
 * Builds XQB runtime blocks for the UTB.H block type, which is passed to the base factory, by
 * finding the design-time block whose id matches the requested runtime block id in the design-time
 * workflow. That block's TargetId goes to the new block, along with the shared runtime content and
 * the creation arguments.
 */
using System;

using Torverex.Content.ActionPad.Controls.ContentModel;
using Torverex.Content.ActionPad.Controls.Data;
using Torverex.Content.Model;
using Torverex.Contracts.Internal.Common;

using SympholightCore.Workflow.Engine;
using SympholightCore.Workflow.Model;

using WorkflowResources.ActionScripting.Services;

namespace WorkflowResources.ActionScripting.ExtensionBlocks.Button
{
    internal sealed class KQB : RuntimeBlockFactory
    {
        private readonly RuntimeContent _runtimeContent;
        /// <summary>
        /// Searched by runtime block id, so the runtime and design-time blocks are expected to
        /// share the same id.
        /// </summary>
        private readonly IDesignTimeWorkflowModel _ownerWorkflow;

        public KQB(RuntimeContent runtimeContent, IDesignTimeWorkflowModel ownerWorkflow) 
            : base(UTB.H)
        {
            _runtimeContent = runtimeContent;
            _ownerWorkflow = ownerWorkflow;
        }

        internal override RuntimeBlock CreateRuntimeBlock(RuntimeWorkflowModel ownerWorkflow, INotifyInitialized notifyInitialized,
            Guid runtimeBlockId, object userData, WorkflowScheduleModes scheduleMode, Guid refBlockId)
        {
            XQB result = null;
            // If no design-time block has this id, the factory returns null instead of a block.
            IDesignTimeBlock foundDTBlock = _ownerWorkflow.FindBlockByBlockId(runtimeBlockId);
            if (foundDTBlock != null)
            {
                result = new XQB(ownerWorkflow, notifyInitialized, _runtimeContent, runtimeBlockId, userData, scheduleMode, refBlockId, foundDTBlock.TargetId);
            }
            return result;
        }
    }
}
