using System;
using SympholightCore.Workflow.Model;

namespace SympholightCore.Workflow.Blocks.Dali
{
    /// <summary>
    /// Design-time absolute input block, bound to one DALI input device of the show.
    /// </summary>
    internal sealed class DaliAbsoluteInputDesignTimeBlock : TargetBasedDesignTimeBlock
    {
        public DaliAbsoluteInputDesignTimeBlock(IDesignTimeWorkflowModel owner, string targetId, double x, double y, Guid tabView, Guid blockId, WorkflowScheduleModes scheduleMode, Guid scheduleInstance)
            : base(owner, DaliAbsoluteInputBlockType.BlockType, targetId, x, y, tabView, blockId, scheduleMode, scheduleInstance)
        {
        }
    }
}
