/*
 * Concrete target-based design-time block with no behavior of its own; it passes every constructor
 * argument unchanged to TargetBasedDesignTimeBlock.
 */
using SympholightCore.Workflow.Model;
using System;

namespace A
{
    internal class PlainTargetBasedDesignTimeBlock : TargetBasedDesignTimeBlock
    {
        public PlainTargetBasedDesignTimeBlock(IDesignTimeWorkflowModel owner, IBlockType type, string targetId, double posX, double posY, Guid tabView, Guid blockId, WorkflowScheduleModes scheduleMode, Guid scheduleInstance) :
            base(owner, type, targetId, posX, posY, tabView, blockId, scheduleMode, scheduleInstance)
        {
        }
    }
}
