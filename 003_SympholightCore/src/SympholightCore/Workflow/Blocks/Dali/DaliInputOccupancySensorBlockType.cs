using System;
using SympholightCore.Workflow.Model;

namespace SympholightCore.Workflow.Blocks.Dali
{
    /// <summary>
    /// Design-time occupancy sensor block, bound to one DALI occupancy sensor (PIR) of the show.
    /// </summary>
    internal sealed class DaliInputOccupancySensorBlockType : TargetBasedDesignTimeBlock
    {
        public DaliInputOccupancySensorBlockType(IDesignTimeWorkflowModel owner, string targetId, double x, double y, Guid tabView, Guid blockId, WorkflowScheduleModes scheduleMode, Guid scheduleInstance)
            : base(owner, DaliInputOccupancySensorBlock.RealBlockType, targetId, x, y, tabView, blockId, scheduleMode, scheduleInstance)
        {
        }
    }
}
