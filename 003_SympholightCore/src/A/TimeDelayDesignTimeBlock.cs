/*
 * Design-time block whose type is always TimeDelayBlockDescriptors.Definition. It passes owner,
 * position, identifiers and schedule values to the base unchanged.
 */
using SympholightCore.Workflow.Model;
using System;

namespace A
{
    internal sealed class TimeDelayDesignTimeBlock : DesignTimeBlock
    {
        public TimeDelayDesignTimeBlock(IDesignTimeWorkflowModel owner,
            double posX, double posY, Guid tabView, Guid blockId, WorkflowScheduleModes scheduleMode, Guid scheduleInstance)
            : base(owner, TimeDelayBlockDescriptors.Definition, posX, posY, tabView, blockId, scheduleMode, scheduleInstance)
        {
        }
    }
}
