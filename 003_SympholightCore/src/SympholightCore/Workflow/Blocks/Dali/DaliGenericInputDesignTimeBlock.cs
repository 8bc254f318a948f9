using System;
using SympholightCore.Workflow.Model;

namespace SympholightCore.Workflow.Blocks.Dali
{
    /// <summary>
    /// Design-time generic input block, bound to one DALI input device of the show.
    /// </summary>
    internal sealed class DaliGenericInputDesignTimeBlock : TargetBasedDesignTimeBlock
    {
        public DaliGenericInputDesignTimeBlock(IDesignTimeWorkflowModel owner, string targetId, double x, double y, Guid tabView, Guid blockId, WorkflowScheduleModes scheduleMode, Guid scheduleInstance)
            : base(owner, DaliGenericInputBlockType.BlockType, targetId, x, y, tabView, blockId, scheduleMode, scheduleInstance)
        {
        }
    }
}
