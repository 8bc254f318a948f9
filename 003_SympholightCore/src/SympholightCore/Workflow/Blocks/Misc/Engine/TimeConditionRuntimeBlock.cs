/*
 * Evaluates a time-of-day window and a calendar rule against the injected IDateTimeProvider, and
 * writes the boolean, optionally inverted, to the result port. The calendar rule is one of: a
 * single date, every n days, chosen weekdays every n weeks, or chosen months combined with days of
 * the month or weekday occurrences. RunInternal calls CheckDateTime once; it first rejects times
 * outside the start/end window, then dispatches on the period property to one of the Check
 * methods. All settings are block properties looked up once in the constructor and only read
 * afterwards. TimeEvt, which is also the ExecutionEnd event of TriggeredBlockExecution, is raised
 * after every run.
 */
using System;
using System.Collections.Generic;
using SympholightCore.Workflow.Blocks.Data;
using SympholightCore.Workflow.Blocks.Misc.Model;
using SympholightCore.Workflow.Engine;
using SympholightCore.Workflow.Model;
using Torverex.Base.Utils;

namespace SympholightCore.Workflow.Blocks.Misc.Engine
{
    internal partial class TimeConditionRuntimeBlock : RuntimeBlock, TriggeredBlockExecution
    {
        private readonly IDateTimeProvider _dateTimeProvider;
        private readonly RuntimeDataPort<Boolean> _conditionResultPort;
        private readonly BooleanBlockProperty _invertResultProperty;
        private readonly EnumRuntimeBlockProperty<Period> _periodProperty;
        private readonly DateTimeRuntimeBlockProperty _datesProperty;
        private readonly Int64BlockProperty _repeatDaysProperty;
        private readonly DateTimeRuntimeBlockProperty _dateProperty;
        private readonly Int64BlockProperty _repeatWeeksProperty;
        private readonly Int64BlockProperty _repeatWeekdaysProperty;
        private readonly Int64BlockProperty _monthProperty;
        private readonly BooleanBlockProperty _isRepeatingWeekdays;
        private readonly Int64BlockProperty _weekInMonthIndicesProperty;
        private readonly Int64BlockProperty _weekRepeatWeekdaysProperty;
        private readonly Int64BlockProperty _weekDaysProperty;
        private readonly DateTimeRuntimeBlockProperty _startTimeProperty;
        private readonly DateTimeRuntimeBlockProperty _endTimeProperty;

        /// <summary>
        /// Raised at the end of every run, and once more during the run when the current time is
        /// already past the end of the window, so a single run can raise it twice.
        /// </summary>
        public event EventHandler TimeEvt;

        /// <summary>
        /// The end of a run is told through TimeEvt.
        /// </summary>
        event EventHandler TriggeredBlockExecution.ExecutionEnd
        {
            add { TimeEvt += value; }
            remove { TimeEvt -= value; }
        }

        /// <summary>
        /// Each property and the result port is fetched and cast here once. A property held under a
        /// different property class therefore fails the cast at construction, not during a run.
        /// </summary>
        public TimeConditionRuntimeBlock(RuntimeWorkflowModel owner, INotifyInitialized notifyInitialized, Guid id, Object designTimeBlock,
                                         WorkflowScheduleModes scheduleMode, Guid scheduleInstance, IDateTimeProvider dateTimeProvider)
            : base(owner, notifyInitialized, TimeConditionBlock.Type, id, designTimeBlock, scheduleMode, scheduleInstance)
        {
            _dateTimeProvider = dateTimeProvider;
            _conditionResultPort = GetPort<Boolean, Boolean>(TimeConditionBlock.Result);
            _invertResultProperty = (BooleanBlockProperty)GetProperty(TimeConditionBlock.PropertyInvert);
            _periodProperty = (EnumRuntimeBlockProperty<Period>)GetProperty(TimeConfigurableBlock.PropertyPeriod);
            _datesProperty = (DateTimeRuntimeBlockProperty)GetProperty(TimeConfigurableBlock.PropertySpecificDate);
            _repeatDaysProperty = (Int64BlockProperty)GetProperty(TimeConfigurableBlock.PropertyDayPeriod);
            _dateProperty = (DateTimeRuntimeBlockProperty)GetProperty(TimeConfigurableBlock.PropertyDayPeriodStart);
            _repeatWeeksProperty = (Int64BlockProperty)GetProperty(TimeConfigurableBlock.PropertyWeekPeriod);
            _repeatWeekdaysProperty = (Int64BlockProperty)GetProperty(TimeConfigurableBlock.PropertySpecificWeekdays);
            _monthProperty = (Int64BlockProperty)GetProperty(TimeConfigurableBlock.PropertySpecificMonths);
            _isRepeatingWeekdays = (BooleanBlockProperty)GetProperty(TimeConfigurableBlock.PropertyMonthlyUsesSpecificDays);
            _weekInMonthIndicesProperty = (Int64BlockProperty)GetProperty(TimeConfigurableBlock.PropertyMonthOrdinal);
            _weekRepeatWeekdaysProperty = (Int64BlockProperty)GetProperty(TimeConfigurableBlock.PropertySpecificDays);
            _weekDaysProperty = (Int64BlockProperty)GetProperty(TimeConfigurableBlock.PropertyMonthSpecificWeekdays);
            _startTimeProperty = (DateTimeRuntimeBlockProperty)GetProperty(TimeConfigurableBlock.PropertyStartTime);
            _endTimeProperty = (DateTimeRuntimeBlockProperty)GetProperty(TimeConfigurableBlock.PropertyEndTime);
        }

        /// <summary>
        /// Always succeeds with nothing to wait for. Only one branch of the conditional runs, so
        /// CheckDateTime is evaluated exactly once. Inversion applies to the whole result, so an
        /// inverted block is also true outside the time window.
        /// </summary>
        protected override Boolean RunInternal(Object initiator, Object initiatorDescriptor, RuntimePort remoteInitiator,
                                               out List<RuntimeBlock> waitingForBlocks, ref Boolean blockRequestedReschedule)
        {
            waitingForBlocks = null;
            var totalConditionResult = _invertResultProperty.Value ? !CheckDateTime() : CheckDateTime();
            _conditionResultPort.SetValueFromOwner(this, totalConditionResult);

            var tempEvt = TimeEvt;
            if (tempEvt != null)
            {
                tempEvt(this, EventArgs.Empty);
            }
            return true;
        }

        /// <summary>
        /// Returns true only when now lies inside the daily window and the rule for the selected
        /// period accepts today's date; an unknown period yields false.
        /// </summary>
        private Boolean CheckDateTime()
        {
            var currentPeriod = _periodProperty.Value;
            var currentDate = _dateTimeProvider.Now.Date;

            DateTime startTime = currentDate + _startTimeProperty.Value.TimeOfDay;
            DateTime endTime = currentDate + _endTimeProperty.Value.TimeOfDay;
            // Only the times of day of both properties are used. An end at or before the start
            // means the window crosses midnight. Example, 22:00 to 06:00: at 03:00 the start moves
            // to yesterday 22:00; at 23:00 the end moves to tomorrow 06:00; at 12:00 the end also
            // moves to tomorrow, leaving now before the 22:00 start. Equal start and end times
            // give a full 24-hour window.
            if (endTime <= startTime)
            {
                if (_dateTimeProvider.Now < endTime)
                {
                    // now lies after midnight in a range that started the day before
                    startTime = startTime.AddDays(-1);
                }
                else
                {
                    // if time range spans another day, extend endtime to next day
                    endTime = endTime.AddDays(1);
                }
            }

            // if current time isn't in time range, the entire condition cannot be fulfilled
            if (_dateTimeProvider.Now < startTime)
            {
                return false;
            }

            // if current time is no longer in time range, raise the time event
            if (_dateTimeProvider.Now > endTime)
            {
                var evt = TimeEvt;
                if (evt != null)
                {
                    evt(this, EventArgs.Empty);
                }

                return false;
            }

            // The day-period start property is where daily and weekly repeat counting begins. The
            // checks below always judge the current date, so in the after-midnight part of a
            // window that crosses midnight, the new day is the one that must match.
            var start = _dateProperty.Value;
            switch (currentPeriod)
            {
                case Period.Once:
                    return this.CheckWhenOnce();
                case Period.Daily:
                    return this.CheckWhenDaily(start);
                case Period.Weekly:
                    return this.CheckWhenWeeklyDay(start);
                case Period.Monthly:
                    return this.CheckWhenMonthly();
                default:
                    return false;
            }
        }

        private Boolean CheckWhenOnce()
        {
            return _datesProperty.Value.Date == _dateTimeProvider.Now.Date;
        }

        private Boolean CheckWhenDaily(DateTime start)
        {
            // A repeat of 0 or less makes every day match. Otherwise the whole days since the
            // start must be a multiple of the repeat: with repeat 3 and a start on the 1st, the
            // 4th and the 7th match but the 5th does not.
            var repeatDays = (Int32)_repeatDaysProperty.Value;
            var daysSinceStart = (Int32)(System.Math.Round((_dateTimeProvider.Now.Date - start).TotalDays) + 0.25);
            if (repeatDays < 1)
            {
                return true;
            }

            return (daysSinceStart % repeatDays == 0);
        }

        private Boolean CheckWhenWeeklyDay(DateTime start)
        {
            var repeatWeeks = (Int32)_repeatWeeksProperty.Value;
            var repeatWeekDays = (Int32)_repeatWeekdaysProperty.Value;

            // Walks back in 23.5-hour steps until the day is a Monday, then .Date drops the
            // leftover time. Both the start and today are normalized this way, so their difference
            // is a whole number of weeks.
            var startMonday = start;
            while (startMonday.DayOfWeek != DayOfWeek.Monday)
            {
                startMonday = startMonday.Subtract(new TimeSpan(23, 30, 0));
            }
            startMonday = startMonday.Date;

            var currentMonday = _dateTimeProvider.Now.Date;
            while (currentMonday.DayOfWeek != DayOfWeek.Monday)
            {
                currentMonday = currentMonday.Subtract(new TimeSpan(23, 30, 0));
            }
            currentMonday = currentMonday.Date;

            // Week filter example: repeat 2, start week beginning Monday the 1st, current week
            // beginning Monday the 15th gives 2 weeks, which passes. A repeat below 1 disables the
            // filter.
            var weeksSinceStart = (Int32)(System.Math.Round((currentMonday - startMonday).TotalDays/7.0) + 0.25);
            if (repeatWeeks >= 1 && weeksSinceStart % repeatWeeks != 0) return false;

            // Weekday bit mask with Monday in bit 0 through Sunday in bit 6; for example, 0x15
            // selects Monday, Wednesday and Friday.
            switch (_dateTimeProvider.Now.Date.DayOfWeek)
            {
                case DayOfWeek.Monday:
                    return (repeatWeekDays & 0x01) != 0;
                case DayOfWeek.Tuesday:
                    return (repeatWeekDays & 0x02) != 0;
                case DayOfWeek.Wednesday:
                    return (repeatWeekDays & 0x04) != 0;
                case DayOfWeek.Thursday:
                    return (repeatWeekDays & 0x08) != 0;
                case DayOfWeek.Friday:
                    return (repeatWeekDays & 0x10) != 0;
                case DayOfWeek.Saturday:
                    return (repeatWeekDays & 0x20) != 0;
                case DayOfWeek.Sunday:
                    return (repeatWeekDays & 0x40) != 0;
                default:
                    return false;
            }
        }

        /// <summary>
        /// The month mask uses bit (month - 1), so March is bit 2 (value 4), and a month not in the
        /// mask fails at once. After that, either a day-of-month mask decides, or the day must be a
        /// selected weekday that is also a selected occurrence within the month.
        /// </summary>
        private Boolean CheckWhenMonthly()
        {
            var months = (Int32)_monthProperty.Value;

            if ((months & (1 << (_dateTimeProvider.Now.Date.Month - 1))) == 0)
            {
                return false;
            }

            if (_isRepeatingWeekdays.Value)
            {
                // Day-of-month mask held in 64 bits: day d is bit d - 1, so day 31 is bit 30.
                var days = (Int64)_weekRepeatWeekdaysProperty.Value;
                return ((days & (1L<<(_dateTimeProvider.Now.Date.Day - 1))) != 0);
            }
            
            // Occurrence mask: bits 0 to 3 select the first to fourth occurrence of the weekday in
            // the month, and bit 4 the last one. The weekday mask uses the same layout as the
            // weekly rule.
            var weeks = (Int32)_weekInMonthIndicesProperty.Value;
            var weekdays = (Int32)_weekDaysProperty.Value;

            var currentWeekDayInMonth = false;
            switch (_dateTimeProvider.Now.Date.DayOfWeek)
            {
                case DayOfWeek.Monday:
                    currentWeekDayInMonth = (weekdays & 0x01) != 0;
                    break;
                case DayOfWeek.Tuesday:
                    currentWeekDayInMonth = (weekdays & 0x02) != 0;
                    break;
                case DayOfWeek.Wednesday:
                    currentWeekDayInMonth = (weekdays & 0x04) != 0;
                    break;
                case DayOfWeek.Thursday:
                    currentWeekDayInMonth = (weekdays & 0x08) != 0;
                    break;
                case DayOfWeek.Friday:
                    currentWeekDayInMonth = (weekdays & 0x10) != 0;
                    break;
                case DayOfWeek.Saturday:
                    currentWeekDayInMonth = (weekdays & 0x20) != 0;
                    break;
                case DayOfWeek.Sunday:
                    currentWeekDayInMonth = (weekdays & 0x40) != 0;
                    break;
            }
            if (!currentWeekDayInMonth)
            {
                return false;
            }

            var weekInMonthValid = false;
            for (int i = 0; i < 4; ++i)
            {
                if ((weeks & (1 << i)) != 0 && IsWeekInCurrentMonth(i + 1))
                {
                    weekInMonthValid = true;
                }
            }

            if ((weeks & (1 << 4)) != 0 && IsLastWeekInMonth())
            {
                weekInMonthValid = true;
            }
            return weekInMonthValid;
        }

        /// <summary>
        /// True when the day of the month lies in 7 × (weekNo - 1) + 1 to 7 × weekNo, i.e. today is
        /// the weekNo-th occurrence of its weekday. Example: on day 10 with weekNo 2, fourteen days
        /// back falls in the previous month and seven days back (day 3) in this month, so it
        /// returns true.
        /// </summary>
        private Boolean IsWeekInCurrentMonth(Int32 weekNo)
        {
            var weekDate = _dateTimeProvider.Now.Date.Subtract(new TimeSpan(weekNo*7, 0, 0, 0));

            // if the date weekNo weeks ago is still in the current month, the current date lies after the requested week.
            if (weekDate.Month == _dateTimeProvider.Now.Date.Month)
            {
                return false;
            }

            // otherwise check one week less. if this is found in the current month, the current date lies in the requested week.
            weekDate = _dateTimeProvider.Now.Date.Subtract(new TimeSpan((weekNo - 1)*7, 0, 0, 0));
            if (weekDate.Month == _dateTimeProvider.Now.Date.Month)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// True when the same weekday one week later falls in another month, making today the last
        /// occurrence of its weekday; for example, day 28 of a 30-day month.
        /// </summary>
        private Boolean IsLastWeekInMonth()
        {
            var weekDate = _dateTimeProvider.Now.Date + new TimeSpan(7, 0, 0, 0);
            var differentNextWeekMonth = weekDate.Month != _dateTimeProvider.Now.Date.Month;
            return differentNextWeekMonth;
        }
    }
}
