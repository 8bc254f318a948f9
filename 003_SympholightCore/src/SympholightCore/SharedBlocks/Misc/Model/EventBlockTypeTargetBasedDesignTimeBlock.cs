/*
 * Design-time block that takes its block type and a target string from the caller and passes them,
 * with position, ids and schedule modes, unchanged to TargetBasedDesignTimeBlock.
 */
using System;
using SympholightCore.Workflow.Model;

namespace SympholightCore.SharedBlocks.Misc.Model
{
    internal sealed class EventBlockTypeTargetBasedDesignTimeBlock : TargetBasedDesignTimeBlock
    {
        public EventBlockTypeTargetBasedDesignTimeBlock(IDesignTimeWorkflowModel model, IBlockType type, string target, double x, double y, Guid blockId, Guid parentId, WorkflowScheduleModes scheduleModes, Guid ownerId)
            : base(model, type, target, x, y, blockId, parentId, scheduleModes, ownerId)
        {
        }
    }
}
