/*
 * Design-time block with no state or logic of its own: the constructor passes all its arguments
 * unchanged to TargetBasedDesignTimeBlock and adds a fixed 80d as the last base argument.
 */
using System;
using SympholightCore.Workflow.Model;

namespace SympholightCore.Workflow.BlockTypes.Media
{
    internal class ConditionCheckBlock : TargetBasedDesignTimeBlock
    {
        public ConditionCheckBlock(IDesignTimeWorkflowModel model, IBlockType blockType, string identifier, double top, double left, Guid surfaceId, Guid blockId, WorkflowScheduleModes workflowScheduleMode, Guid modeId) : base(model, blockType, identifier, top, left, surfaceId, blockId, workflowScheduleMode, modeId, 80d)
        {
        }
    }
}
