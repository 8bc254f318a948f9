using System;
using SympholightCore.Workflow.Blocks.Data;
using SympholightCore.Workflow.Blocks.Misc.Model;
using SympholightCore.Workflow.Engine;
using SympholightCore.Workflow.Model;

namespace A
{
    internal partial class RuntimeTimeTriggerBlock
    {
        /// <summary>
        /// Takes its trigger port and the schedule properties of the time trigger block type.
        /// </summary>
        public RuntimeTimeTriggerBlock(RuntimeWorkflowModel owner, INotifyInitialized notifyInitialized, Guid blockId, object designTimeBlockIdentifier, WorkflowScheduleModes scheduleMode, Guid scheduleInstance, Torverex.Base.Utils.IDateTimeProvider dateTimeProvider)
            : base(owner, notifyInitialized, TimeTriggerBlock.Type, blockId, designTimeBlockIdentifier, scheduleMode, scheduleInstance)
        {
            this.dateTimeProvider = dateTimeProvider;
            this.triggerPort = (RuntimeEventOutPort)this.GetPort(TimeTriggerBlock.Trigger);
            this.objectPort = this.GetPort(TimeTriggerBlock.NextEventDateTime) as RuntimeObjectDataPort;
            this.periodProperty = (SympholightCore.Workflow.Model.EnumRuntimeBlockProperty<Period>)this.GetProperty(TimeConfigurableBlock.PropertyPeriod);
            this.onceDateProperty = (SympholightCore.Workflow.Model.DateTimeRuntimeBlockProperty)this.GetProperty(TimeConfigurableBlock.PropertySpecificDate);
            this.dailyIntervalProperty = (SympholightCore.Workflow.Engine.Int64BlockProperty)this.GetProperty(TimeConfigurableBlock.PropertyDayPeriod);
            this.startDateProperty = (SympholightCore.Workflow.Model.DateTimeRuntimeBlockProperty)this.GetProperty(TimeConfigurableBlock.PropertyDayPeriodStart);
            this.weeklyIntervalProperty = (SympholightCore.Workflow.Engine.Int64BlockProperty)this.GetProperty(TimeConfigurableBlock.PropertyWeekPeriod);
            this.weeklyDaysProperty = (SympholightCore.Workflow.Engine.Int64BlockProperty)this.GetProperty(TimeConfigurableBlock.PropertySpecificWeekdays);
            this.monthsProperty = (SympholightCore.Workflow.Engine.Int64BlockProperty)this.GetProperty(TimeConfigurableBlock.PropertySpecificMonths);
            this.useDaysOfMonthProperty = (SympholightCore.Workflow.Engine.BooleanBlockProperty)this.GetProperty(TimeConfigurableBlock.PropertyMonthlyUsesSpecificDays);
            this.monthlyWeeksProperty = (SympholightCore.Workflow.Engine.Int64BlockProperty)this.GetProperty(TimeConfigurableBlock.PropertyMonthOrdinal);
            this.daysOfMonthProperty = (SympholightCore.Workflow.Engine.Int64BlockProperty)this.GetProperty(TimeConfigurableBlock.PropertySpecificDays);
            this.monthlyDaysProperty = (SympholightCore.Workflow.Engine.Int64BlockProperty)this.GetProperty(TimeConfigurableBlock.PropertyMonthSpecificWeekdays);
            this.startTimeProperty = (SympholightCore.Workflow.Model.DateTimeRuntimeBlockProperty)this.GetProperty(TimeConfigurableBlock.PropertyStartTime);
            this.endTimeProperty = (SympholightCore.Workflow.Model.DateTimeRuntimeBlockProperty)this.GetProperty(TimeConfigurableBlock.PropertyEndTime);
        }
    }
}
