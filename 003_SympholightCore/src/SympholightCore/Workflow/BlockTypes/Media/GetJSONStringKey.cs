/*
 * Design-time block with no state or logic of its own: the constructor forwards all its arguments
 * unchanged to TargetBasedDesignTimeBlock, adding the fixed value 80d as the last base argument.
 */
using System;
using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.DataTypes;

namespace SympholightCore.Workflow.BlockTypes.Media
{
    internal class GetJSONStringKey : TargetBasedDesignTimeBlock
    {
        public GetJSONStringKey(IDesignTimeWorkflowModel model, IBlockType blockType, string identifier, double top, double left, Guid surfaceId, Guid blockId, WorkflowScheduleModes workflowScheduleMode, Guid modeId) : base(model, blockType, identifier, top, left, surfaceId, blockId, workflowScheduleMode, modeId, 80d)
        {
        }
    }
}
