using System;
using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.DataTypes;
using SympholightCore.Workflow.Model.Descriptors;

namespace SympholightCore.Workflow.Blocks.Misc.Model
{
    /// <summary>
    /// Represents the static metadata for the SympholightCore time-based conditional block.
    /// </summary>
    public static class TimeConditionBlock
    {
        /// <summary>
        /// Represents the static singleton instance of the block type described by the metadata.
        /// </summary>
        public static readonly IBlockType Type;

        /// <summary>
        /// Represents the static singleton instance of the event trigger.
        /// </summary>
        public static readonly EventInPortDescriptor Trigger = new EventInPortDescriptor(WorkflowViewModelRes.EventTrigger,
            WorkflowViewModelRes.EventTrigger,
            null);

        /// <summary>
        /// Represents the static singleton instance of the output port.
        /// </summary>
        public static readonly BoolPortDescriptor Result = new BoolPortDescriptor(WorkflowViewModelRes.Result,
            WorkflowViewModelRes.Result,
            PortDirection.Out,
            AllowedPortModes.Active,
            null,
            1,
            1);
        
        /// <summary>
        /// Represents an inverting behavior for the block.
        /// </summary>
        public static readonly BoolBlockPropertyDescriptor PropertyInvert = new BoolBlockPropertyDescriptor(WorkflowViewModelRes.Invert,
            WorkflowViewModelRes.Invert,
            false,
            WorkflowPropertyAccess.DesignTimeRuntimeReadable,
            WorkflowViewModelRes.TimeConditionBlock_Invert_Description,
            null);
        
        /// <summary>
        /// Initializes the static metadata for this block type.
        /// </summary>
        static TimeConditionBlock()
        {
            // The first port comes from shared metadata defined elsewhere. Port order determines
            // the block's port layout.
            IPortDescriptor[] portDescriptors = new IPortDescriptor[]
            {
                CommonDescriptors.EnablePort,
                Trigger,
                Result
            };

            // Invert comes first, followed by the time settings shared with other
            // time-configurable blocks.
            BlockPropertyDescriptor[] propertyDescriptors = new BlockPropertyDescriptor[]
            {
                PropertyInvert,

                TimeConfigurableBlock.PropertyPeriod,

                TimeConfigurableBlock.PropertySpecificDate,

                TimeConfigurableBlock.PropertyDayPeriod,
                TimeConfigurableBlock.PropertyDayPeriodStart,

                TimeConfigurableBlock.PropertyWeekPeriod,
                TimeConfigurableBlock.PropertySpecificWeekdays,

                TimeConfigurableBlock.PropertySpecificMonths,
                TimeConfigurableBlock.PropertyMonthlyUsesSpecificDays,
                TimeConfigurableBlock.PropertyMonthOrdinal,
                TimeConfigurableBlock.PropertySpecificDays,
                TimeConfigurableBlock.PropertyMonthSpecificWeekdays,

                TimeConfigurableBlock.PropertyStartTime,
                TimeConfigurableBlock.PropertyEndTime
            };

            // The third argument is false here, while the Set and Get event blocks pass true.
            Type = new BlockType(WorkflowViewModelRes.TimeConditionBlock_TypeName,
                WorkflowViewModelRes.TimeConditionBlock_DisplayName,
                false,
                portDescriptors,
                propertyDescriptors,
                null);
        }
    }
}
