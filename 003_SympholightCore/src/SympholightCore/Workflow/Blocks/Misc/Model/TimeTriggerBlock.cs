/*
 * Builds the Time Trigger block type with an enable input, a trigger event output and a next-event
 * output, and then sets attributes on that output and on a hidden internal date-time property. The
 * type is built once in the static constructor and the attributes are added afterwards to the same
 * descriptor objects.
 */
using System;
using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.DataTypes;
using SympholightCore.Workflow.Model.Descriptors;

namespace SympholightCore.Workflow.Blocks.Misc.Model
{
    /// <summary>
    /// Holds the block type of the time trigger; its schedule properties are shared with
    /// TimeConfigurableBlock.
    /// </summary>
    public static class TimeTriggerBlock
    {
        public static readonly IBlockType Type;

        #region Port/Property Descriptions
        public static readonly EventOutPortDescriptor Trigger = new EventOutPortDescriptor("Trigger", "Trigger", null);
        /// <summary>
        /// The next event time is exposed as an object-typed output that allows only active mode.
        /// </summary>
        public static readonly DataPortDescriptor NextEventDateTime = new ObjectPortDescriptor("NextEventDateTime",
            "Next Event Date Time", PortDirection.Out, AllowedPortModes.Active, null, 1, 1);
        /// <summary>
        /// The default DateTime(1, 1, 1) equals DateTime.MinValue, and the display name is empty.
        /// </summary>
        public static readonly DateTimeBlockPropertyDescriptor InternalNextEventDateTime = new DateTimeBlockPropertyDescriptor("InternalNextEventDateTime", "", new DateTime(1, 1, 1),
            WorkflowPropertyAccess.FullAccess, "", null, new IBlockDataType[] { });
        #endregion
        
        static TimeTriggerBlock()
        {
            // Fetch-and-propagate on connect is off for the block as a whole, but it is switched
            // back on for NextEventDateTime alone below.
            Type = new BlockType("TimeTriggerBlock", "Time Trigger",
                fetchAndPropagatePortValuesOnConnect: false,
                ports: new IPortDescriptor[]
                {
                    CommonDescriptors.EnablePort,
                    Trigger,
                    NextEventDateTime
                },
                properties: new BlockPropertyDescriptor[]
                {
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
                    TimeConfigurableBlock.PropertyEndTime,

                    InternalNextEventDateTime
                }
            );

            // These three attributes apply only to NextEventDateTime. The third makes the port
            // push its value when the workflow resumes after a pause.
            NextEventDateTime.AddAttributes(new PortInputValuesUnqueuedAttribute());
            NextEventDateTime.AddAttributes(new FetchAndPropagatePortValuesOnConnectAttribute());
            NextEventDateTime.AddAttributes(new ResumeAfterPauseBehaviorPortAttribute(ResumeAfterPauseBehavior.PushPortValue));

            // These keep the internal date-time property out of serialization and out of the
            // property grid.
            InternalNextEventDateTime.AddAttributes(new BlockPropertyPropertyNotSerializableAttribute());
            InternalNextEventDateTime.AddAttributes(new BlockPropertyPropertyGridVisibleAttribute(false));
        }
    }
}
