using System;
using SympholightCore.Workflow.Engine;
using SympholightCore.Workflow.Model;

namespace A
{
    /// <summary>
    /// Singleton factory creating AND gate runtime blocks.
    /// </summary>
    internal sealed class AndGateRuntimeBlockFactory : RuntimeBlockFactory
    {
        private AndGateRuntimeBlockFactory() : base(SympholightCore.Workflow.Blocks.Misc.LogicGateBlocks.Type)
        {
        }

        internal override RuntimeBlock CreateRuntimeBlock(RuntimeWorkflowModel workflowModel, INotifyInitialized notifyInitialized, Guid constantId, object processIdentifier, WorkflowScheduleModes scheduling, Guid scriptId)
        {
            return new AndGateRuntimeBlock(workflowModel, notifyInitialized, constantId, processIdentifier, scheduling, scriptId);
        }

        public static AndGateRuntimeBlockFactory Instance = new AndGateRuntimeBlockFactory();
    }
}
