using System;
using SympholightCore.Workflow.Model;

namespace SympholightCore.Workflow.Blocks.Dali
{
    /// <summary>
    /// Design-time push-button block, bound to one DALI input device of the show.
    /// </summary>
    internal sealed class ESS : TargetBasedDesignTimeBlock
    {
        public ESS(IDesignTimeWorkflowModel owner, string targetId, double x, double y, Guid tabView, Guid blockId, WorkflowScheduleModes scheduleMode, Guid scheduleInstance)
            : base(owner, BSS.BlockType, targetId, x, y, tabView, blockId, scheduleMode, scheduleInstance)
        {
        }
    }
}
