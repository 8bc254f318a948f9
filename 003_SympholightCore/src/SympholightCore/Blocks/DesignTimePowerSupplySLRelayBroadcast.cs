/*
 * Design-time block type for the Power Supply SL relay broadcast that is bound to a target; the
 * constructor only forwards its position, ids, target and schedule settings to
 * TargetBasedDesignTimeBlock.
 */
using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.Library;

using System;

namespace SympholightCore.Blocks
{
    internal class DesignTimePowerSupplySLRelayBroadcast : TargetBasedDesignTimeBlock
    {
        internal DesignTimePowerSupplySLRelayBroadcast(IDesignTimeWorkflowModel designTimeWorkflow, IBlockType blockType, string blockName, double x, double y, Guid instanceId, Guid targetId, WorkflowScheduleModes workflowScheduleMode, Guid scheduleOwnerId)
            : base(designTimeWorkflow, blockType, blockName, x, y, instanceId, targetId, workflowScheduleMode, scheduleOwnerId)
        {
        }
    }
}
