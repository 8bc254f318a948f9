using System;
using System.Collections.Generic;
using A;
using SympholightCore.ShowManagement.Persistence;
using SympholightCore.Workflow.Blocks.Data;
using SympholightCore.Workflow.Blocks.Misc.Model;
using SympholightCore.Workflow.Engine;
using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.DataTypes;
using SympholightCore.Workflow.Model.Descriptors;
using Torverex.Base.Utils;
using Torverex.OldRenderEngine.Engine.Core;

#pragma warning disable 1591

namespace SympholightCore.Workflow.Blocks.Runtime
{
	using Math = System.Math;

	internal class TimeTriggerRuntimeBlock : RuntimeBlock
	{
		private readonly IDateTimeProvider dateTimeProvider;
		private readonly RuntimeEventOutPort triggerPort;
		private readonly SympholightCore.Workflow.Model.EnumRuntimeBlockProperty<Period> periodProperty;
		private readonly SympholightCore.Workflow.Model.DateTimeRuntimeBlockProperty onceDateProperty;
		private readonly SympholightCore.Workflow.Engine.Int64BlockProperty dailyIntervalProperty;
		private readonly SympholightCore.Workflow.Model.DateTimeRuntimeBlockProperty startDateProperty;
		private readonly SympholightCore.Workflow.Engine.Int64BlockProperty weeklyIntervalProperty;
		private readonly SympholightCore.Workflow.Engine.Int64BlockProperty weekDaysProperty;
		private readonly SympholightCore.Workflow.Engine.Int64BlockProperty monthsProperty;
		private readonly SympholightCore.Workflow.Engine.BooleanBlockProperty useDaysOfMonthProperty;
		private readonly SympholightCore.Workflow.Engine.Int64BlockProperty weeksOfMonthProperty;
		private readonly SympholightCore.Workflow.Engine.Int64BlockProperty daysOfMonthProperty;
		private readonly SympholightCore.Workflow.Engine.Int64BlockProperty monthWeekDaysProperty;
		private readonly SympholightCore.Workflow.Model.DateTimeRuntimeBlockProperty startTimeProperty;
		private readonly SympholightCore.Workflow.Model.DateTimeRuntimeBlockProperty endTimeProperty;
		private bool hasTriggered;

		public event EventHandler TriggerStateChanged;

		public TimeTriggerRuntimeBlock(RuntimeWorkflowModel workflow, INotifyInitialized initializer, Guid id, object tag, WorkflowScheduleModes scheduleMode, Guid parentId, IDateTimeProvider dateTimeProvider)
			: base(workflow, initializer, TimeTriggerBlock.Type, id, tag, scheduleMode, parentId)
		{
			this.dateTimeProvider = dateTimeProvider;
			triggerPort = (RuntimeEventOutPort)GetPort(TimeTriggerBlock.Trigger);
			periodProperty = (SympholightCore.Workflow.Model.EnumRuntimeBlockProperty<Period>)GetProperty(TimeConfigurableBlock.PropertyPeriod);
			onceDateProperty = (SympholightCore.Workflow.Model.DateTimeRuntimeBlockProperty)GetProperty(TimeConfigurableBlock.PropertySpecificDate);
			dailyIntervalProperty = (SympholightCore.Workflow.Engine.Int64BlockProperty)GetProperty(TimeConfigurableBlock.PropertyDayPeriod);
			startDateProperty = (SympholightCore.Workflow.Model.DateTimeRuntimeBlockProperty)GetProperty(TimeConfigurableBlock.PropertyDayPeriodStart);
			weeklyIntervalProperty = (SympholightCore.Workflow.Engine.Int64BlockProperty)GetProperty(TimeConfigurableBlock.PropertyWeekPeriod);
			weekDaysProperty = (SympholightCore.Workflow.Engine.Int64BlockProperty)GetProperty(TimeConfigurableBlock.PropertySpecificWeekdays);
			monthsProperty = (SympholightCore.Workflow.Engine.Int64BlockProperty)GetProperty(TimeConfigurableBlock.PropertySpecificMonths);
			useDaysOfMonthProperty = (SympholightCore.Workflow.Engine.BooleanBlockProperty)GetProperty(TimeConfigurableBlock.PropertyMonthlyUsesSpecificDays);
			weeksOfMonthProperty = (SympholightCore.Workflow.Engine.Int64BlockProperty)GetProperty(TimeConfigurableBlock.PropertyMonthOrdinal);
			daysOfMonthProperty = (SympholightCore.Workflow.Engine.Int64BlockProperty)GetProperty(TimeConfigurableBlock.PropertySpecificDays);
			monthWeekDaysProperty = (SympholightCore.Workflow.Engine.Int64BlockProperty)GetProperty(TimeConfigurableBlock.PropertyMonthSpecificWeekdays);
			startTimeProperty = (SympholightCore.Workflow.Model.DateTimeRuntimeBlockProperty)GetProperty(TimeConfigurableBlock.PropertyStartTime);
			endTimeProperty = (SympholightCore.Workflow.Model.DateTimeRuntimeBlockProperty)GetProperty(TimeConfigurableBlock.PropertyEndTime);
		}


		protected override bool RunInternal(object initiator, object initiatorDescriptor, RuntimePort remoteInitiator, out List<RuntimeBlock> waitingForBlocks, ref bool blockRequestedReschedule)
		{
			waitingForBlocks = null;

			triggerPort.Trigger();
			hasTriggered = true;
			TriggerStateChanged?.Invoke(this, EventArgs.Empty);

			return true;
		}

		protected override void OnPropertyChanged(RuntimeBlockProperty property)
		{
			base.OnPropertyChanged(property);

			// Editing the schedule allows the block to fire again even if it already fired inside
			// the current window.
			hasTriggered = false;
		}

		protected override void OnTimerElapsed(long eventTimeInMicros)
		{
			// hasTriggered keeps the block to one run per due period. It is cleared once the block
			// is no longer due or a property changes, so the next due period, or an edited
			// schedule, can fire again.
			if (IsDue()) {
				if (!hasTriggered)
					Owner.ScheduleBlock(this);
			}
			else {
				hasTriggered = false;
			}
		}

		private bool IsDue()
		{
			var period = periodProperty.Value;

			DateTime windowStart = dateTimeProvider.Now.Date.Add(startTimeProperty.Value.TimeOfDay);
			DateTime windowEnd = dateTimeProvider.Now.Date.Add(endTimeProperty.Value.TimeOfDay);

			// A window whose end is not after its start runs past midnight. Example: 22:00 to
			// 02:00 ends at 02:00 the next day. Equal times give a full 24-hour window.
			if (windowEnd <= windowStart)
				windowEnd = windowEnd.AddDays(1.0);

			// Both bounds are built from today's date, so after midnight in an overnight window
			// the current time is before today's start and the block is not due.
			if (dateTimeProvider.Now < windowStart)
				return false;
			else if (dateTimeProvider.Now > windowEnd)
			{
				// Leaving the window raises the state event on every timer tick while the time is
				// past the end, not only once.
				TriggerStateChanged?.Invoke(this, EventArgs.Empty);
				return false;
			}

			var startDate = startDateProperty.Value;
			switch (period)
			{
				case Period.Once:
					return IsOnceDue();
				case Period.Daily:
					return IsDailyDue(startDate);
				case Period.Weekly:
					return IsWeeklyDue(startDate);
				case Period.Monthly:
					return IsMonthlyDue();
				default:
					return false;
			}
		}

		private bool IsOnceDue()
		{
			return (onceDateProperty.Value.Date == dateTimeProvider.Now.Date);
		}

		private bool IsDailyDue(DateTime startDate)
		{
			int interval = (int)dailyIntervalProperty.Value;
			// Rounding absorbs a daylight-saving shift; the 0.25 keeps the int cast from landing
			// just below a whole day. Example: a start date 10 days back gives elapsedDays 10,
			// which an interval of 5 makes due.
			int elapsedDays = (int)(Math.Round((dateTimeProvider.Now.Date - startDate).TotalDays) + 0.25);

			// An interval below 1 means every day and also avoids a modulo by zero.
			if (interval < 1)
				return true;

			return elapsedDays % interval == 0;
		}

		private bool IsWeeklyDue(DateTime startDate)
		{
			int interval = (int)weeklyIntervalProperty.Value;

			int weekDays = (int)weekDaysProperty.Value;

			DateTime startMonday = startDate;
			while (startMonday.DayOfWeek != DayOfWeek.Monday)
				startMonday = startMonday.Subtract(new TimeSpan(23, 30, 0));
			startMonday = startMonday.Date;

			var currentMonday = dateTimeProvider.Now.Date;
			while (currentMonday.DayOfWeek != DayOfWeek.Monday)
				currentMonday = currentMonday.Subtract(new TimeSpan(23, 30, 0));
			currentMonday = currentMonday.Date;

			// Both dates are Mondays, so the day count is a multiple of seven and rounding only
			// absorbs any daylight-saving shift. Example: Mondays 21 days apart give elapsedWeeks
			// 3, which an interval of 3 makes due.
			int elapsedWeeks = (int)(Math.Round((currentMonday - startMonday).TotalDays / 7.0) + 0.25);

			// An interval below 1 is treated as every week rather than as a modulo by zero.
			if (interval < 1 || elapsedWeeks % interval == 0)
			{
				// Weekday mask: bit 0 is Monday through bit 6 for Sunday.
				switch (dateTimeProvider.Now.Date.DayOfWeek)
				{
					case DayOfWeek.Monday:
						return ((weekDays & 0x01) != 0);
					case DayOfWeek.Tuesday:
						return ((weekDays & 0x02) != 0);
					case DayOfWeek.Wednesday:
						return ((weekDays & 0x04) != 0);
					case DayOfWeek.Thursday:
						return ((weekDays & 0x08) != 0);
					case DayOfWeek.Friday:
						return ((weekDays & 0x10) != 0);
					case DayOfWeek.Saturday:
						return ((weekDays & 0x20) != 0);
					case DayOfWeek.Sunday:
						return ((weekDays & 0x40) != 0);
				}
			}

			return false;
		}

		private bool IsMonthlyDue()
		{
			int months = (int)monthsProperty.Value;

			const int monthBit = 1;
			// Month mask: bit 0 is January through bit 11 for December. Example: in March, bit 2
			// (value 4) must be set.
			if ((months & (monthBit << (dateTimeProvider.Now.Date.Month - 1))) == 0)
				return false;


			if (useDaysOfMonthProperty.Value)
			{
				long daysOfMonth = daysOfMonthProperty.Value;
				const int dayBit = 1;
				// Day-of-month mask: bit 0 is day 1, so day 31 uses bit 30.
				return ((daysOfMonth & (dayBit << (dateTimeProvider.Now.Date.Day - 1))) != 0L);
			}
			else
			{
				int weeksOfMonth = (int)weeksOfMonthProperty.Value;
				int weekDays = (int)monthWeekDaysProperty.Value;

				bool isWeekDaySelected = false;
				switch (dateTimeProvider.Now.Date.DayOfWeek)
				{
					case DayOfWeek.Monday:
						isWeekDaySelected = ((weekDays & 0x01) != 0);
						break;
					case DayOfWeek.Tuesday:
						isWeekDaySelected = ((weekDays & 0x02) != 0);
						break;
					case DayOfWeek.Wednesday:
						isWeekDaySelected = ((weekDays & 0x04) != 0);
						break;
					case DayOfWeek.Thursday:
						isWeekDaySelected = ((weekDays & 0x08) != 0);
						break;
					case DayOfWeek.Friday:
						isWeekDaySelected = ((weekDays & 0x10) != 0);
						break;
					case DayOfWeek.Saturday:
						isWeekDaySelected = ((weekDays & 0x20) != 0);
						break;
					case DayOfWeek.Sunday:
						isWeekDaySelected = ((weekDays & 0x40) != 0);
						break;
				}

				if (isWeekDaySelected == false)
					return false;


				bool isWeekSelected = false;

				// Bits 0 to 3 select the first to fourth week of the month; bit 4 (0x10) selects
				// the last week. A day can match both a numbered week and the last week.
				for (int week = 0; week < 4; week++)
				{
					if (((weeksOfMonth & (1 << week)) != 0) && IsInWeekOfMonth(week + 1))
						isWeekSelected = true;
				}

				if (((weeksOfMonth & 0x10) != 0) && IsInLastWeekOfMonth())
					isWeekSelected = true;

				return isWeekSelected;
			}
		}

		private bool IsInWeekOfMonth(int week)
		{
			// The Nth week holds the days whose date N weeks earlier falls in the previous month
			// but N-1 weeks earlier is still this month. Example: day 9 is in week 2, because 14
			// days earlier is last month and 7 days earlier is day 2.
			return (dateTimeProvider.Now.Date.Subtract(new TimeSpan(week * 7, 0, 0, 0)).Month != dateTimeProvider.Now.Date.Month && dateTimeProvider.Now.Date.Subtract(new TimeSpan((week - 1) * 7, 0, 0, 0)).Month == dateTimeProvider.Now.Date.Month);
		}

		private bool IsInLastWeekOfMonth()
		{
			// The last week is the final seven days of the month, whatever weekday it starts on.
			return (dateTimeProvider.Now.Date.Add(new TimeSpan(7, 0, 0, 0)).Month != dateTimeProvider.Now.Date.Month);
		}
	}

	internal sealed class TimeTriggerBlockFactory : RuntimeBlockFactory
	{
		private readonly IDateTimeProvider dateTimeProvider;

		public TimeTriggerBlockFactory(IDateTimeProvider provider) : base(TimeTriggerBlock.Type)
		{
			dateTimeProvider = provider;
		}

		internal override RuntimeBlock CreateRuntimeBlock(RuntimeWorkflowModel workflow, INotifyInitialized initializer, Guid id, object tag, WorkflowScheduleModes scheduleMode, Guid parentId)
		{
			return new TimeTriggerRuntimeBlock(workflow, initializer, id, tag, scheduleMode, parentId, dateTimeProvider);
		}
	}
}
