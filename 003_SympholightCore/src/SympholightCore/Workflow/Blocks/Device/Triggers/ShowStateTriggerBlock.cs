/*
 * Design-time block for the interval trigger type that sets a display name when built and rebuilds
 * it whenever the interval property changes.
 */
using System;
using SympholightCore.Workflow.Model;

namespace SympholightCore.Workflow.Blocks.Device.Triggers
{
    internal sealed class ShowStateTriggerBlock : DesignTimeBlock
    {
        public ShowStateTriggerBlock(IDesignTimeWorkflowModel parent, double x, double y, Guid outputConnection, Guid parentId, WorkflowScheduleModes scheduleMode, Guid id)
            : base(parent, ShowStateTriggerBlocks.ShowState, x, y, outputConnection, parentId, scheduleMode, id)
        {
            TargetDisplayName = string.Format("IDOS_TRIGGER_INTERVAL_DISPLAY", GetPropertyValue(ShowStateTriggerBlocks.IntervalDescriptor));
        }

        protected override void OnPropertyChanged(IDesignTimeBlockProperty property)
        {
            base.OnPropertyChanged(property);

            if (property.Descriptor == ShowStateTriggerBlocks.IntervalDescriptor)
            {
                // Only interval edits reach here. The name is the fixed prefix, then the
                // property's text value, then the fixed suffix. Other property changes leave it as
                // it was.
                TargetDisplayName = "IDOS_TRIGGER_INTERVAL_PREFIX" + property.GetTextValue() + "IDOS_TRIGGER_INTERVAL_SUFFIX";
            }
        }
    }
}
