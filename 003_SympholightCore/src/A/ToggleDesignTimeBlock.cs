using System;
using System.Windows;
using SympholightCore.Workflow.Model;

namespace A
{
    /// <summary>
    /// Design-time block for the toggle type, with a base width argument of 80.
    /// </summary>
    internal sealed class ToggleDesignTimeBlock : DesignTimeBlock
    {
        public ToggleDesignTimeBlock(IDesignTimeWorkflowModel model, double x, double y, Guid id, Guid parentId, WorkflowScheduleModes scheduleMode, Guid instanceId)
            : base(model, ToggleBlockDefinition.Type, x, y, id, parentId, scheduleMode, instanceId, 80d)
        {
        }
    }
}
