/*
 * A design-time toggle block that adds nothing to DesignTimeBlock beyond fixing its type to
 * ToggleBlockDefinition.Type and passing 80 as the last base argument.
 */
using System;
using System.Windows;
using SympholightCore.Workflow.Model;

namespace A
{
    internal sealed class ToggleDesignTimeBlock : DesignTimeBlock
    {
        public ToggleDesignTimeBlock(IDesignTimeWorkflowModel owner, double posX, double posY, Guid tabView, Guid blockId, WorkflowScheduleModes scheduleMode, Guid scheduleInstance)
            : base(owner, ToggleBlockDefinition.Type, posX, posY, tabView, blockId, scheduleMode, scheduleInstance, 80d)
        {
        }
    }
}
