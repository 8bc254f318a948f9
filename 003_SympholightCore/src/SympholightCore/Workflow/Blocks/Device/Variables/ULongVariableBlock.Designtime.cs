/*
 * Design-time block for the unsigned long variable type that derives its display name from
 * address, destination client and encoding. It sets the name in the constructor and refreshes it
 * after base handling whenever one of those properties changes.
 */
using System;
using SympholightCore.Workflow.Model;

namespace SympholightCore.Workflow.Blocks.Device.Variables
{
    internal sealed class ULongVariableBlock : DesignTimeBlock
    {
        public ULongVariableBlock(IDesignTimeWorkflowModel parent, double x, double y, Guid outputConnection, Guid parentID, WorkflowScheduleModes scheduleMode, Guid id)
            : base(parent, ULongVariableBlocks.Type, x, y, outputConnection, parentID, scheduleMode, id)
        {
            UpdateDisplayName();
        }

        protected override void OnPropertyChanged(IDesignTimeBlockProperty property)
        {
            base.OnPropertyChanged(property);

            // Edits to the variable name property, or to anything else, leave the display name as
            // it was.
            if (property.Descriptor == ULongVariableBlocks.AddressDescriptor || property.Descriptor == ULongVariableBlocks.DestinationClientDescriptor || property.Descriptor == ULongVariableBlocks.EncodingDescriptor)
            {
                UpdateDisplayName();
            }
        }

        /// <summary>
        /// All three values are read fresh, so a change to one keeps the other two current. They
        /// become arguments 0, 1 and 2 of string.Format in that order.
        /// </summary>
        private void UpdateDisplayName()
        {
            var address = GetPropertyValue(ULongVariableBlocks.AddressDescriptor);
            var destinationClient = GetPropertyValue(ULongVariableBlocks.DestinationClientDescriptor);
            var encoding = GetPropertyValue(ULongVariableBlocks.EncodingDescriptor);

            TargetDisplayName = string.Format("IDOS_WORKFLOW2_VARIABLE", address, destinationClient, encoding);
        }
    }
}
