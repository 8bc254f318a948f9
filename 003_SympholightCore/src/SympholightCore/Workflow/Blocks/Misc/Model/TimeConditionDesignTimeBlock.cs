/*
 * Shows a time-condition block's next scheduled run as its display text in the workflow designer.
 * Whenever persisted properties load, the block reads its schedule properties and hands them, with
 * the stored date-time provider, to NextOccurrenceCalculator. It then writes the resulting date
 * and time, "Never", or an empty string into TargetDisplayName. UpdateBlockInformation is public,
 * so other code can call it again to refresh the text.
 */
using System;
using System.Collections.Generic;

using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Blocks.Data;
using SympholightCore.Workflow.FactoryImpl;
using SympholightCore.Workflow.Persistence;
using Torverex.Base.Utils;

namespace SympholightCore.Workflow.Blocks.Misc.Model
{
    public sealed class TimeConditionDesignTimeBlock : DesignTimeBlock
    {
        /// <summary>
        /// Passed through to NextOccurrenceCalculator so that "now" comes from this provider rather
        /// than the system clock.
        /// </summary>
        private readonly IDateTimeProvider _dateTimeProvider;

        public TimeConditionDesignTimeBlock(IDesignTimeWorkflowModel owner, double posX, double posY, Guid tabView, Guid blockId, WorkflowScheduleModes scheduleMode, Guid scheduleInstance, IDateTimeProvider dateTimeProvider)
            : base(owner, TimeConditionBlock.Type, posX, posY, tabView, blockId, scheduleMode, scheduleInstance, 80)
        {
            _dateTimeProvider = dateTimeProvider;
        }

        public void UpdateBlockInformation()
        {
            // Several schedule properties are stored as long but cast to int here; in an unchecked
            // context, values outside the int range would wrap.
            DateTime? nextRun = NextOccurrenceCalculator.GetNextOccurrence(GetPropertyValue<Period, Period>(TimeConfigurableBlock.PropertyPeriod),
                                             GetPropertyValue<DateTime, DateTime>(TimeConfigurableBlock.PropertyDayPeriodStart),
                                             (int)GetPropertyValue<long, long>(TimeConfigurableBlock.PropertyDayPeriod),
                                             (int)GetPropertyValue<long, long>(TimeConfigurableBlock.PropertyWeekPeriod),
                                             (int)GetPropertyValue<long, long>(TimeConfigurableBlock.PropertySpecificWeekdays),
                                             GetPropertyValue<DateTime, DateTime>(TimeConfigurableBlock.PropertyStartTime),
                                             GetPropertyValue<DateTime, DateTime>(TimeConfigurableBlock.PropertySpecificDate),
                                             (int)GetPropertyValue<long, long>(TimeConfigurableBlock.PropertySpecificMonths),
                                             GetPropertyValue<bool, bool>(TimeConfigurableBlock.PropertyMonthlyUsesSpecificDays),
                                             GetPropertyValue<long, long>(TimeConfigurableBlock.PropertySpecificDays),
                                             GetPropertyValue<long, long>(TimeConfigurableBlock.PropertyMonthOrdinal),
                                             GetPropertyValue<long, long>(TimeConfigurableBlock.PropertyMonthSpecificWeekdays), _dateTimeProvider);
            if (nextRun.HasValue)
            {
                // Any result dated in year 1, such as DateTime.MinValue, is shown as "Never"
                // rather than as a date.
                if (nextRun.Value.Year > 1)
                {
                    TargetDisplayName = "Next run: " + nextRun.Value.ToShortDateString() + " at: " + nextRun.Value.ToShortTimeString();
                }
                else
                {
                    TargetDisplayName = "Never";
                }
            }
            else
            {
                // A null result clears the display text instead of keeping the previous value.
                TargetDisplayName = "";
            }
        }

        protected override void OnPropertiesLoaded(IList<IPersistentWorkflowProperty> persistentProperties)
        {
            // The base call runs first so the property values read by UpdateBlockInformation come
            // from the freshly loaded persistent properties.
            base.OnPropertiesLoaded(persistentProperties);

            UpdateBlockInformation();
        }
    }
}
