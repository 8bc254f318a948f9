using System;
using System.Collections.Generic;
using SympholightCore.Workflow.Blocks.Logic.Model;
using SympholightCore.Workflow.Model;

namespace SympholightCore.Workflow.Engine
{
    /// <summary>
    /// Base of the runtime blocks that evaluate a condition on their source port: each run reads
    /// the source and lets the derived block evaluate it; while an input still waits for upstream
    /// blocks, the run reports them and the block is run again once they delivered.
    /// </summary>
    internal abstract class ConditionRuntimeBlock : RuntimeBlock
    {
        protected ConditionRuntimeBlock(RuntimeWorkflowModel owner, INotifyInitialized notifyInitialized, IBlockType type, Guid clientId, object uiNode, WorkflowScheduleModes scheduleMode, Guid id)
            : base(owner, notifyInitialized, type, clientId, uiNode, scheduleMode, id)
        {
        }

        /// <summary>
        /// Evaluates the condition on the source; false when nothing was written.
        /// </summary>
        protected abstract bool Evaluate(ref List<RuntimeBlock> remoteBlockList, RuntimeDataPort source);

        protected override bool RunInternal(object initiator, object initiatorDescriptor, RuntimePort remoteInitiator, out List<RuntimeBlock> waitingForBlocks, ref bool blockRequestedReschedule)
        {
            waitingForBlocks = null;
            RuntimeDataPort source = GetPort(MergeWithConditionBlock.DataPortSource.Identifier) as RuntimeDataPort;
            if (source != null)
            {
                Evaluate(ref waitingForBlocks, source);
            }
            return true;
        }
    }
}
