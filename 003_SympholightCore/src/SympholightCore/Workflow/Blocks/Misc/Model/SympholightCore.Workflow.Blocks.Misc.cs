/*
 * Time-trigger block for the workflow designer that turns its saved schedule settings into a
 * readable next-firing label. UpdateBlockInformation reads the schedule properties, asks
 * NextOccurrenceCalculator for the next occurrence using the injected date-time provider, and
 * writes the result to the display name and an internal property. It runs automatically once
 * persisted properties have loaded, and can also be called directly.
 */
using System;
using System.Collections.Generic;
using Torverex.Base.Utils;
using SympholightCore.Workflow.Blocks.Data;
using SympholightCore.Workflow.FactoryImpl;
using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Persistence;
using SympholightCore.Workflow.Properties;

namespace SympholightCore.Workflow.Blocks.Misc.Model;

public sealed class TimeTriggerDesignTimeBlock : DesignTimeBlock
{
    private readonly IDateTimeProvider dateTimeProvider;

    /// <summary>
    /// Passes the block's own type to the base constructor; the provider is kept for computing the
    /// next occurrence.
    /// </summary>
    public TimeTriggerDesignTimeBlock(IDesignTimeWorkflowModel owner, double posX, double posY, Guid tabView, Guid blockId, WorkflowScheduleModes scheduleMode, Guid scheduleInstance, IDateTimeProvider dateTimeProvider)
        : base(owner, TimeTriggerBlock.Type, posX, posY, tabView, blockId, scheduleMode, scheduleInstance, 80.0)
    {
        this.dateTimeProvider = dateTimeProvider;
    }

    public void UpdateBlockInformation()
    {
        // Period counts, weekday and month selections are stored as long but narrowed to int here;
        // the last three long values are passed unchanged.
        DateTime? dateTime = NextOccurrenceCalculator.GetNextOccurrence(GetPropertyValue<Period, Period>(TimeConfigurableBlock.PropertyPeriod), GetPropertyValue<DateTime, DateTime>(TimeConfigurableBlock.PropertyDayPeriodStart), (int)GetPropertyValue<long, long>(TimeConfigurableBlock.PropertyDayPeriod), (int)GetPropertyValue<long, long>(TimeConfigurableBlock.PropertyWeekPeriod), (int)GetPropertyValue<long, long>(TimeConfigurableBlock.PropertySpecificWeekdays), GetPropertyValue<DateTime, DateTime>(TimeConfigurableBlock.PropertyStartTime), GetPropertyValue<DateTime, DateTime>(TimeConfigurableBlock.PropertySpecificDate), (int)GetPropertyValue<long, long>(TimeConfigurableBlock.PropertySpecificMonths), GetPropertyValue<bool, bool>(TimeConfigurableBlock.PropertyMonthlyUsesSpecificDays), GetPropertyValue<long, long>(TimeConfigurableBlock.PropertySpecificDays), GetPropertyValue<long, long>(TimeConfigurableBlock.PropertyMonthOrdinal), GetPropertyValue<long, long>(TimeConfigurableBlock.PropertyMonthSpecificWeekdays), dateTimeProvider);
        if (dateTime.HasValue)
        {
            // Year 1 (for example DateTime.MinValue) counts as no real occurrence.
            if (dateTime.Value.Year > 1)
            {
                base.TargetDisplayName = Strings.Workflow_NextEvent + dateTime.Value.ToShortDateString() + " " + dateTime.Value.ToShortTimeString();
                // Only this branch stores the next-event time; in the other branches the property
                // keeps its previous value.
                SetPropertyValue<DateTime, DateTime>(TimeTriggerBlock.InternalNextEventDateTime, dateTime.Value);
            }
            else
            {
                base.TargetDisplayName = Strings.Workflow_NeverFires;
            }
        }
        else
        {
            // A null result means the calculator rejected the settings.
            base.TargetDisplayName = Strings.Workflow_InvalidTrigger;
        }
    }

    protected override void OnPropertiesLoaded(IList<IPersistentWorkflowProperty> persistentProperties)
    {
        // Base loading must run first so the property reads below see the loaded values.
        base.OnPropertiesLoaded(persistentProperties);
        UpdateBlockInformation();
    }
}
