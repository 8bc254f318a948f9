/*
 * Design-time block with no state or logic of its own: the constructor passes every argument
 * unchanged to TargetBasedDesignTimeBlock, adding a fixed 80d as the final base argument.
 */
using System;
using SympholightCore.Workflow.Model;

namespace SympholightCore.Workflow.BlockTypes.Media
{
    internal class ConditionEvaluationBlock : TargetBasedDesignTimeBlock
    {
        public ConditionEvaluationBlock(IDesignTimeWorkflowModel model, IBlockType blockType, string identifier, double top, double left, Guid surfaceId, Guid blockId, WorkflowScheduleModes workflowScheduleMode, Guid modeId) : base(model, blockType, identifier, top, left, surfaceId, blockId, workflowScheduleMode, modeId, 80d)
        {
        }
    }
}
