/*
 * Builds AndGateRuntimeBlock instances for LogicGateBlocks.Type through the shared Instance,
 * passing the configuration on as the block's design-time identifier and the parent id as its
 * schedule instance.
 */
using System;
using SympholightCore.Workflow.Engine;
using SympholightCore.Workflow.Model;

namespace A
{
    internal sealed class AndGateRuntimeBlockFactory : RuntimeBlockFactory
    {
        /// <summary>
        /// The constructor is private, so blocks of this type come from the static Instance field.
        /// </summary>
        private AndGateRuntimeBlockFactory() : base(SympholightCore.Workflow.Blocks.Misc.LogicGateBlocks.Type)
        {
        }

        internal override RuntimeBlock CreateRuntimeBlock(RuntimeWorkflowModel workflowModel, INotifyInitialized notifyInitialized, Guid blockId, object configuration, WorkflowScheduleModes scheduleMode, Guid parentId)
        {
            return new AndGateRuntimeBlock(workflowModel, notifyInitialized, blockId, configuration, scheduleMode, parentId);
        }

        public static AndGateRuntimeBlockFactory Instance = new AndGateRuntimeBlockFactory();
    }
}
