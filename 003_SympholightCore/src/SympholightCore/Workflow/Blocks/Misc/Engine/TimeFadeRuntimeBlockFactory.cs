/*
 * Creates the runtime fade block for TimeFadeBlock.Type; each call returns a new
 * TimeFadeRuntimeBlockWotKeyframes.
 */
using System;
using SympholightCore.Workflow.Blocks.Misc.Model;
using SympholightCore.Workflow.Engine;
using SympholightCore.Workflow.Model;

namespace SympholightCore.Workflow.Blocks.Misc.Engine
{
    public sealed class TimeFadeRuntimeBlockFactory : RuntimeBlockFactory
    {
        public TimeFadeRuntimeBlockFactory() : base(TimeFadeBlock.Type)
        {
        }

        internal override RuntimeBlock CreateRuntimeBlock(RuntimeWorkflowModel workflowModel, INotifyInitialized runtimeWorkflow, Guid id,
            Object manufacturingState, WorkflowScheduleModes scheduleMode, Guid scheduleBlockId)
        {
            // The factory's ManufacturedType is passed in as the block type, and the trailing null
            // is the target id.
            return new TimeFadeRuntimeBlockWotKeyframes(workflowModel, runtimeWorkflow, this.ManufacturedType, id,
                manufacturingState, scheduleMode, scheduleBlockId, null);
        }
    }
}
