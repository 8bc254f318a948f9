using System;
using SympholightCore.Workflow.Model;

// ReSharper disable once CheckNamespace
namespace A
{
    /// <summary>
    /// This class represents the glass touch design time block.
    /// </summary>
    internal sealed class GlassTouchDesignTimeBlock : TargetBasedDesignTimeBlock
    {
        #region Constructors and Destructors

        /// <summary>
        /// Initializes a new instance of the <see cref="GlassTouchDesignTimeBlock"/> class.
        /// </summary>
        /// <param name="designTimeWorkflowModel">
        /// The parent design time workflow model.
        /// </param>
        /// <param name="targetId">
        /// The device's id.
        /// </param>
        /// <param name="targetDeviceName">
        /// The device's name.
        /// </param>
        /// <param name="locationX">
        /// The block's x-coordinate in the workflow.
        /// </param>
        /// <param name="locationY">
        /// The block's y-coordinate in the workflow.
        /// </param>
        /// <param name="blockId">
        /// The block's Guid.
        /// </param>
        /// <param name="conditionalExecutionId">
        /// The Guid of the conditional execution.
        /// </param>
        /// <param name="scheduleMode">
        /// The schedule mode.
        /// </param>
        /// <param name="scheduleModifierBlockId">
        /// The Guid of the schedule modifier block.
        /// </param>
        public GlassTouchDesignTimeBlock(
            IDesignTimeWorkflowModel designTimeWorkflowModel,
            string targetId,
            string targetDeviceName,
            double locationX,
            double locationY,
            Guid blockId,
            Guid conditionalExecutionId,
            WorkflowScheduleModes scheduleMode,
            Guid scheduleModifierBlockId)
            : base(
                designTimeWorkflowModel,
                GlassTouchBlockMapping.BlockTypeInstance,
                targetId,
                targetDeviceName,
                locationX,
                locationY,
                blockId,
                conditionalExecutionId,
                scheduleMode,
                scheduleModifierBlockId,
                80d)
        {
        }

        /// <summary>
        /// Called when a block property has been set.
        /// </summary>
        /// <param name="property">
        /// The changed block property.
        /// </param>
        protected override void OnPropertyChanged(IDesignTimeBlockProperty property)
        {
            base.OnPropertyChanged(property);

            if (property.Identifier == USS.M)
            {
                // A null value leaves the port's visibility unchanged.
                if (property?.Value != null)
                {
                    // The property value is cast straight to bool, so a non-bool value throws
                    // here.
                    var showPort = (bool)property.Value;

                    ((PortHiddenAttribute)GetPort(USS.axb).GetAttribute(PortHiddenAttribute.AttributeID)).Hidden =
                        !showPort;
                }
            }
            else if (property.Identifier == USS.K && property?.Value != null)
            {
                // The double negation sets Hidden equal to the property value, the reverse of the
                // branch above.
                var hidePort = !(bool)property.Value;

                ((PortHiddenAttribute)GetPort(USS.axf).GetAttribute(PortHiddenAttribute.AttributeID)).Hidden =
                    !hidePort;
            }
        }

        #endregion
    }
}
