/*
 * Design-time occupancy block that adds nothing of its own and passes every constructor argument,
 * plus the fixed value 80d, to TargetBasedDesignTimeBlock.
 */
using System;
using SympholightCore.Workflow.Model;

namespace SympholightCore.Workflow.Blocks.Dali.Model
{
    internal class DaliLineInputOccupancyDesignTimeBlock : TargetBasedDesignTimeBlock
    {
        internal DaliLineInputOccupancyDesignTimeBlock(IDesignTimeWorkflowModel model, IBlockType blockType, string displayName, double x, double y, Guid diagramGuid, Guid id, WorkflowScheduleModes scheduleMode, Guid scheduleGuid) : base(model, blockType, displayName, x, y, diagramGuid, id, scheduleMode, scheduleGuid, 80d)
        {
        }
    }
}
