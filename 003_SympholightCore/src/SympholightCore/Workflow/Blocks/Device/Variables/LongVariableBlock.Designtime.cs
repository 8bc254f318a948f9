/*
 * Design-time block for the long variable type that keeps its display name in step with three
 * properties: address, destination client and encoding. The constructor sets the name once from
 * the stored values. OnPropertyChanged recomputes it after the base handling, but only when one of
 * those three changes.
 */
using System;
using SympholightCore.Workflow.Model;

namespace SympholightCore.Workflow.Blocks.Device.Variables
{
    internal sealed class LongVariableBlock : DesignTimeBlock
    {
        public LongVariableBlock(IDesignTimeWorkflowModel parent, double x, double y, Guid outputConnection, Guid parentID, WorkflowScheduleModes scheduleMode, Guid id)
            : base(parent, LongVariableBlocks.Type, x, y, outputConnection, parentID, scheduleMode, id)
        {
            UpdateDisplayName();
        }

        protected override void OnPropertyChanged(IDesignTimeBlockProperty property)
        {
            base.OnPropertyChanged(property);

            // Edits to any other descriptor skip the rebuild and leave the display name untouched.
            if (property.Descriptor == LongVariableBlocks.AddressDescriptor || property.Descriptor == LongVariableBlocks.DestinationClientDescriptor || property.Descriptor == LongVariableBlocks.EncodingDescriptor)
            {
                UpdateDisplayName();
            }
        }

        /// <summary>
        /// Reads all three current values each time, so the name stays correct no matter which one
        /// changed. They go to string.Format as arguments 0, 1 and 2 in that order.
        /// </summary>
        private void UpdateDisplayName()
        {
            var address = GetPropertyValue(LongVariableBlocks.AddressDescriptor);
            var destinationClient = GetPropertyValue(LongVariableBlocks.DestinationClientDescriptor);
            var encoding = GetPropertyValue(LongVariableBlocks.EncodingDescriptor);

            TargetDisplayName = string.Format("IDOS_WORKFLOW2_VARIABLE", address, destinationClient, encoding);
        }
    }
}
