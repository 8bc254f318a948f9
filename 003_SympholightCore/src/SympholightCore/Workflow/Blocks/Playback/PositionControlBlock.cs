/*
 * Design-time position control block that adds no behaviour and hands its type, target, position,
 * line, schedule mode and collection to TargetBasedDesignTimeBlock with the fixed value 80.
 */
using System;
using SympholightCore.Workflow.Model;

namespace SympholightCore.Workflow.Blocks.Playback
{
    internal class PositionControlBlock : TargetBasedDesignTimeBlock
    {
        public PositionControlBlock(IDesignTimeWorkflowModel model, IBlockType type, string targetId, double x, double y, Guid id, Guid lineId, WorkflowScheduleModes scheduleMode, Guid collectionId)
            : base(model, type, targetId, x, y, id, lineId, scheduleMode, collectionId, 80d)
        { }
    }
}
