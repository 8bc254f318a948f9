/*
 * Design-time form of the string exchange block; it always uses StringExchangeBlock.Type and
 * passes position, ids and schedule settings to DesignTimeBlock.
 */
using SympholightCore.Workflow.Blocks.SymplTrace.Model;
using SympholightCore.Workflow.Model;

namespace A
{
    internal sealed class StringExchangeDesignTimeBlock : DesignTimeBlock
    {
        public StringExchangeDesignTimeBlock(IDesignTimeWorkflowModel workflowModel, double x, double y, System.Guid blockId, System.Guid parentId, WorkflowScheduleModes scheduleModes, System.Guid instanceId) :
            base(workflowModel, StringExchangeBlock.Type, x, y, blockId, parentId, scheduleModes, instanceId)
        {
        }

    }
}
