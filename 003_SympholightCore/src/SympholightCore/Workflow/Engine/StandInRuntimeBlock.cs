using System;
using System.Collections.Generic;
using SympholightCore.Workflow.Model;

namespace SympholightCore.Workflow.Engine
{
    /// <summary>
    /// Stand-in: the runtime block of a block that is not in this source tree (see
    /// StandInRuntimeBlockFactory); it has no ports and does nothing when it runs.
    /// </summary>
    internal sealed class StandInRuntimeBlock : RuntimeBlock
    {
        public StandInRuntimeBlock(RuntimeWorkflowModel owner, INotifyInitialized notifyInitialized, IBlockType type, Guid blockId, object designTimeBlockIdentifier, WorkflowScheduleModes scheduleMode, Guid scheduleInstance)
            : base(owner, notifyInitialized, type, blockId, designTimeBlockIdentifier, scheduleMode, scheduleInstance)
        {
        }

        protected override bool RunInternal(object initiator, object initiatorDescriptor, RuntimePort remoteInitiator, out List<RuntimeBlock> waitingForBlocks, ref bool blockRequestedReschedule)
        {
            waitingForBlocks = null;
            return true;
        }
    }
}
