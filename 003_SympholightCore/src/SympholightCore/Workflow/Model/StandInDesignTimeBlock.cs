using System;

namespace SympholightCore.Workflow.Model
{
    /// <summary>
    /// Stand-in: the design-time block of a block that is not in this source tree (see
    /// StandInBlockFactory); it only holds its place, name and schedule in the workflow.
    /// </summary>
    internal sealed class StandInDesignTimeBlock : DesignTimeBlock
    {
        public StandInDesignTimeBlock(IDesignTimeWorkflowModel owner, IBlockType type, double x, double y, Guid tabView, Guid blockId, WorkflowScheduleModes scheduleMode, Guid scheduleInstance)
            : base(owner, type, x, y, tabView, blockId, scheduleMode, scheduleInstance)
        {
        }
    }
}
