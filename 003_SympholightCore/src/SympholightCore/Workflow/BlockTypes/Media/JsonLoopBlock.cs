/*
 * Design-time block with no state or logic of its own: the constructor forwards every argument
 * unchanged to TargetBasedDesignTimeBlock, plus a fixed 80d as the last base argument.
 */
using System;
using SympholightCore.Workflow.Model;

namespace SympholightCore.Workflow.BlockTypes.Media
{
    internal class JsonLoopBlock : TargetBasedDesignTimeBlock
    {
        public JsonLoopBlock(IDesignTimeWorkflowModel model, IBlockType blockType, string identifier, double top, double left, Guid surfaceId, Guid blockId, WorkflowScheduleModes workflowScheduleMode, Guid modeId) : base(model, blockType, identifier, top, left, surfaceId, blockId, workflowScheduleMode, modeId, 80d)
        {
        }
    }
}
