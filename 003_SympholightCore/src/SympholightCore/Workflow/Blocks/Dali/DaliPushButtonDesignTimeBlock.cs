using System;
using SympholightCore.Workflow.Model;

namespace SympholightCore.Workflow.Blocks.Dali
{
    /// <summary>
    /// Design-time push-button block, bound to one DALI input device of the show.
    /// </summary>
    internal sealed class DaliPushButtonDesignTimeBlock : TargetBasedDesignTimeBlock
    {
        public DaliPushButtonDesignTimeBlock(IDesignTimeWorkflowModel owner, string targetId, double x, double y, Guid tabView, Guid blockId, WorkflowScheduleModes scheduleMode, Guid scheduleInstance)
            : base(owner, DaliPushButtonBlockType.BlockType, targetId, x, y, tabView, blockId, scheduleMode, scheduleInstance)
        {
        }
    }
}
