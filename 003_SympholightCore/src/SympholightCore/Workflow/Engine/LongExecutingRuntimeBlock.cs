using System;
using SympholightCore.Workflow.Model;

namespace SympholightCore.Workflow.Engine
{
    /// <summary>
    /// Base of the runtime blocks whose work may outlast a run of the engine (sending a mail, a
    /// long computation): a run only starts the work, and the block reports its end itself, on its
    /// ports, when the work is done.
    /// </summary>
    internal abstract class LongExecutingRuntimeBlock : RuntimeBlock
    {
        protected LongExecutingRuntimeBlock(RuntimeWorkflowModel owner, INotifyInitialized notifyInitialized, IBlockType type, Guid blockId, object designTimeBlockIdentifier, WorkflowScheduleModes scheduleMode, Guid scheduleInstance)
            : base(owner, notifyInitialized, type, blockId, designTimeBlockIdentifier, scheduleMode, scheduleInstance)
        {
        }
    }
}
