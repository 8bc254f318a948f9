using SympholightCore.Workflow.Engine;
using SympholightCore.Workflow.Model;
using System;

namespace SympholightCore.Workflow.Blocks.Special
{
    // The half of InputRuntimeBlock that was in no file: its constructor.
    internal sealed partial class InputRuntimeBlock
    {
        public InputRuntimeBlock(
            RuntimeWorkflowModel workflowModel,
            INotifyInitialized nofityInitialized,
            Guid id,
            WorkflowScheduleModes scheduleMode,
            Guid workflowScheduleId,
            object context)
            :
            base(workflowModel, nofityInitialized, InputBlock.Type, id, context, scheduleMode, workflowScheduleId)
        {
        }
    }
}
