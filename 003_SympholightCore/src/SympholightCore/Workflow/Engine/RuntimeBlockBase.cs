/*
 * Abstract runtime block that forwards its construction arguments to RuntimeBlock with a trailing
 * null. HasUserCode reports whether the block has a port registered under JobCodePort.Port.
 */
using System;
using SympholightCore.Workflow.Model;

namespace SympholightCore.Workflow.Engine
{
    abstract class RuntimeBlockBase : RuntimeBlock
    {
        protected RuntimeBlockBase(RuntimeWorkflowModel model, INotifyInitialized notifyInitialized, IBlockType blockType, Guid blockId, object state, WorkflowScheduleModes scheduleMode, Guid id)
            : base(model, notifyInitialized, blockType, blockId, state, scheduleMode, id, null)
        {
        }

        protected bool HasUserCode()
        {
            return GetPort(JobCodePort.Port) != null;
        }
    }
}
