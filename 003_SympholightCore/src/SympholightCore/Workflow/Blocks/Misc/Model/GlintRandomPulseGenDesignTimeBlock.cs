/*
 * Keeps the block caption in the form "Random - <period>s". The caption is set from the stored
 * Period on construction and rebuilt each time Period changes.
 */
using System;
using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.Descriptors;

namespace SympholightCore.Workflow.Blocks.Misc.Model
{
    sealed class GlintRandomPulseGenDesignTimeBlock : DesignTimeBlock
    {
        public GlintRandomPulseGenDesignTimeBlock(IDesignTimeWorkflowModel model, double screenPosX, double screenPosY, Guid idInWorkflow, Guid idOnWorkflowSurface, WorkflowScheduleModes scheduleMode, Guid sDSRef)
            : base(model, GlintRandomPulseGenBlockType.Type, screenPosX, screenPosY, idInWorkflow, idOnWorkflowSurface, scheduleMode, sDSRef)
        {
            // For example, a Period of 2.5 gives "Random - 2.5s"; the number is formatted with the
            // current culture.
            this.TargetDisplayName = string.Format(
                "Random - {0}s",
                (double)this.GetPropertyValue(GlintRandomPulseGenBlockType.PulsePeriodDescriptor));
        }

        protected override void OnPropertyChanged(IDesignTimeBlockProperty property)
        {
            base.OnPropertyChanged(property);
            if (property.Descriptor == GlintRandomPulseGenBlockType.PulsePeriodDescriptor)
            {
                // Later updates use the property's own text form instead of formatting the double.
                this.TargetDisplayName =
                    "Random - " +
                    property.GetTextValue() +
                    "s";
            }
        }
    }
}
