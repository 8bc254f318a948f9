/*
 * Computes, as text, when a Once, Daily, Weekly or Monthly schedule will next run, judged against
 * the clock of the supplied IDateTimeProvider. GetNextRunDate dispatches on the period, and each
 * branch picks candidate calendar days from counts and bit masks. TryGetFutureDate then attaches a
 * time of day and accepts a candidate only if it lies after the provider's Now. Candidates that
 * are past or impossible, such as an April 31, are rejected rather than thrown. A branch that
 * finds no accepted candidate returns empty text.
 */
using System;
using Torverex.Base.Utils;
using SympholightCore.Workflow.Blocks.Data;

namespace A
{
    internal static class NextRunDateCalculator
    {
        /// <summary>
        /// Each branch reads only some arguments. Once takes StartMonthlyOnce's date with
        /// StartWeeklyDaily's time. Daily counts cycles from StartContinuousPeriod. Weekly uses
        /// RepeatOccurrencesWeekdays as the week interval and RepeatOccurrencesMonths as the
        /// Monday-first weekday mask. Monthly reads DaysOnMonths as the month mask.
        /// </summary>
        public static string GetNextRunDate(Period Period,
            DateTime StartContinuousPeriod,
            int RepeatOccurrencesContinuous,
            int RepeatOccurrencesWeekdays,
            int RepeatOccurrencesMonths,
            DateTime StartWeeklyDaily,
            DateTime StartMonthlyOnce,
            int DaysOnMonths,
            bool DaysOfMonthsMode,
            long DaysOfYearsInMonths,
            long MonthsOfYear,
            long DaysOfWeek,
            IDateTimeProvider DateTimeProvider)
        {
            switch (Period)
            {
                case SympholightCore.Workflow.Blocks.Data.Period.Once:
                    return GetOnceDate(StartMonthlyOnce, StartWeeklyDaily, DateTimeProvider);
                case SympholightCore.Workflow.Blocks.Data.Period.Daily:
                    return GetNextDailyDate(StartContinuousPeriod, RepeatOccurrencesContinuous, StartWeeklyDaily, DateTimeProvider);
                case SympholightCore.Workflow.Blocks.Data.Period.Weekly:
                    // By position, StartContinuousPeriod lands in the callee's StartWeeklyDaily
                    // parameter as the week-count anchor. StartWeeklyDaily lands in
                    // LastExecutionTime as the source of the time of day.
                    return GetNextWeeklyDate(DateTimeProvider.Now.Date, RepeatOccurrencesWeekdays, RepeatOccurrencesMonths,
                        StartContinuousPeriod, StartWeeklyDaily, DateTimeProvider);

                case SympholightCore.Workflow.Blocks.Data.Period.Monthly:
                    return GetNextMonthlyDate(StartWeeklyDaily,
                        DaysOnMonths, DaysOfMonthsMode, DaysOfYearsInMonths, MonthsOfYear, DaysOfWeek, DateTimeProvider);
            }

            // A Period value outside the four cases yields empty text.
            return string.Empty;
        }

        private static string GetNextMonthlyDate(DateTime StartWeeklyDaily, int DaysOnMonths, bool DaysOfMonthsMode, long DaysOfYearsInMonths,
            long MonthsOfYear, long DaysOfWeek, IDateTimeProvider DateTimeProvider)
        {
            DateTime DateTime = DateTimeProvider.Now.Date;
            // Month is the 0-based index into Months; for example, March gives 2.
            int Month = DateTime.Month - 1;
            int Year = DateTime.Year;
            bool[] Months = new bool[12];
            // Bits 0–11 select January to December; for example, 0b101 selects January and March.
            // A zero mask selects no month, and both searches then return empty text.
            for (int I = 0; I < Months.Length; I++)
            {
                if ((DaysOnMonths & (1 << I)) != 0)
                {
                    Months[I] = true;
                }
            }

            if (DaysOfMonthsMode)
            {
                return GetNextMonthlyDayDate(Month, Months, Year,
                    DateTime, StartWeeklyDaily, DaysOfYearsInMonths, DateTimeProvider);
            }

            return GetNextMonthlyWeekdayDate(Month, Months, Year, DateTime, StartWeeklyDaily,
                MonthsOfYear, DaysOfWeek, DateTimeProvider);
        }

        /// <summary>
        /// Starts at the current month and walks thirteen month slots, wrapping index 12 back to
        /// January and bumping Year, so the current month is visited this year and again next year.
        /// In each selected month it steps day by day while DayOfWeek0 tracks the Monday-first
        /// weekday. For each day whose weekday bit is set, it tests every selected week position
        /// and returns the first match that TryGetFutureDate accepts.
        /// </summary>
        private static string GetNextMonthlyWeekdayDate(int Month, bool[] Months, int Year, DateTime CurrentDate, DateTime StartWeeklyDaily,
            long WeeksOfMonth, long DaysOfWeek, IDateTimeProvider DateTimeProvider)
        {
            bool[] DaysOfWeek0 = GetDaysOfWeek(DaysOfWeek);
            // Bits 0–4 stand for first, second, third, fourth and last; for example, 0b10001
            // selects the first and the last.
            bool[] Weeks = new bool[5];
            string NextDateString = string.Empty;
            for (int I = 0; I < Weeks.Length; I++)
            {
                if ((WeeksOfMonth & (1 << I)) != 0)
                {
                    Weeks[I] = true;
                }
            }

            int MonthIndex = Month;
            int J = 0;
            while (J < Months.Length + 1)
            {
                if (MonthIndex >= Months.Length)
                {
                    MonthIndex = 0;
                    Year++; //the next year
                }

                if (Months[MonthIndex])
                {
                    int Month0 = MonthIndex + 1;
                    // Only the current month of the current year starts at today, so days already
                    // gone are not scanned. Every other month starts at day 1.
                    int FirstDayOfMonth = Month0 == CurrentDate.Month && Year == CurrentDate.Year
                        ? CurrentDate.Day
                        : 1;
                    DateTime LastDate = new DateTime(Year, Month0, FirstDayOfMonth);
                    int DayOfWeek = GetDayIndex(LastDate.DayOfWeek);
                    int K = 0;
                    int DayOfWeek0 = DayOfWeek;
                    // At most 28 days are examined, stopping early at month end. From day 1 that
                    // covers days 1–28, and the last-week case reaches further by looking a week
                    // ahead.
                    while (K < DaysOfWeek0.Length*4)
                    {
                        int DayOfMonth1 = FirstDayOfMonth + K;
                        if (DayOfMonth1 > DateTime.DaysInMonth(Year, Month0))
                        {
                            break;
                        }

                        LastDate = new DateTime(Year, Month0, DayOfMonth1);
                        // Wraps the weekday index from Sunday (6) back to Monday (0) before use,
                        // which keeps GetDayOfWeek inside its valid range.
                        if (DayOfWeek0 == DaysOfWeek0.Length)
                        {
                            DayOfWeek0 = 0;
                        }

                        if (DaysOfWeek0[DayOfWeek0])
                        {
                            for (int Count = 0; Count < Weeks.Length; Count++)
                            {
                                if (Weeks[Count])
                                {
                                    switch (Count)
                                    {
                                        case 0: //first
                                            // Week positions are fixed day windows: first 1–7,
                                            // second 8–14, third 15–21, fourth 22–28.
                                            if (GetDayOfWeek(DayOfWeek0) == LastDate.DayOfWeek && LastDate.Day <= 7 &&
                                                TryGetFutureDate(Year, Month0, LastDate.Day,
                                                    StartWeeklyDaily, DateTimeProvider, out NextDateString))
                                            {
                                                return NextDateString;
                                            }

                                            break;
                                        case 1: //second
                                            if (GetDayOfWeek(DayOfWeek0) == LastDate.DayOfWeek && LastDate.Day > 7 && LastDate.Day <= 14 &&
                                                TryGetFutureDate(Year, Month0, LastDate.Day, StartWeeklyDaily,
                                                    DateTimeProvider, out NextDateString))
                                            {
                                                return NextDateString;
                                            }

                                            break;
                                        case 2: //third
                                            if (GetDayOfWeek(DayOfWeek0) == LastDate.DayOfWeek && LastDate.Day > 14 && LastDate.Day <= 21 &&
                                                TryGetFutureDate(Year, Month0, LastDate.Day, StartWeeklyDaily,
                                                    DateTimeProvider, out NextDateString))
                                            {
                                                return NextDateString;
                                            }

                                            break;
                                        case 3: // fourth
                                            if (GetDayOfWeek(DayOfWeek0) == LastDate.DayOfWeek && LastDate.Day > 21 && LastDate.Day <= 28 &&
                                                TryGetFutureDate(Year, Month0, LastDate.Day, StartWeeklyDaily,
                                                    DateTimeProvider, out NextDateString))
                                            {
                                                return NextDateString;
                                            }

                                            break;
                                        case 4: //last
                                            // A day counts as "last" when the same weekday one
                                            // week later falls within the month's final 7 days.
                                            // A 31-day month therefore accepts days from 18 on.
                                            DateTime NextDate = LastDate.AddDays(7);
                                            if (GetDayOfWeek(DayOfWeek0) == LastDate.DayOfWeek &&
                                                NextDate.Day > DateTime.DaysInMonth(LastDate.Year,
                                                    LastDate.Month) - 7)
                                            {
                                                // NextDate always stays in the same month here. A
                                                // rollover would give it a day of at most 7, which
                                                // is below the window. So the day tried is
                                                // NextDate's, one week after the scanned day; for
                                                // example, in a 31-day month a match on the 20th
                                                // tries the 27th.
                                                if (
                                                    TryGetFutureDate(Year, Month0,
                                                        LastDate.Month < NextDate.Month ? LastDate.Day : NextDate.Day,
                                                        StartWeeklyDaily, DateTimeProvider, out
                                                        NextDateString))
                                                    return NextDateString;
                                            }

                                            break;
                                    }
                                }
                            }
                        }

                        K++;
                        DayOfWeek0++;
                    }
                }

                J++;
                MonthIndex++;
            }

            // Reached only when no slot produced a future match; each rejected TryGetFutureDate
            // call left this empty.
            return NextDateString;
        }

        /// <summary>
        /// Bits 0–30 select days 1–31. Searches the current year from the current month, then up to
        /// eight further years from January, and returns the first selected day that
        /// TryGetFutureDate accepts. Day numbers a month lacks, such as 31 in April or 29 in a
        /// common-year February, throw inside TryGetFutureDate and are skipped.
        /// </summary>
        private static string GetNextMonthlyDayDate(int Month, bool[] Months, int Year, DateTime CurrentDate, DateTime StartWeeklyDaily,
            long DaysOfMonths, IDateTimeProvider DateTimeProvider)
        {
            bool[] Days = new bool[31];
            string NextDateString = string.Empty;
            for (int I = 0; I < Days.Length; I++)
            {
                if ((DaysOfMonths & (1 << I)) != 0)
                {
                    Days[I] = true;
                }
            }

            for (int I = Year; I < Year + 9; I++)
            {
                bool Break = false;
                int Month0 = I == Year ? Month : 0;
                int J = 0;
                while (J < Months.Length)
                {
                    if (Month0 == Months.Length)
                    {
                        break;
                    }

                    if (Months[Month0])
                    {
                        int Month1 = Month0 + 1;
                        int FirstDayOfMonth = 0;
                        // When the month number equals today's month, the day scan starts at
                        // today's index and wraps past 31 back to day 1, so all 31 indices are
                        // still tried once. In the current month, the earlier days then fail as
                        // past.
                        if (CurrentDate.Month == Month0 + 1)
                        {
                            FirstDayOfMonth = CurrentDate.Day - 1;
                        }

                        int FirstDay = FirstDayOfMonth;
                        int K = 0;
                        while (K < Days.Length)
                        {
                            if (FirstDay == Days.Length)
                            {
                                FirstDay = 0;
                            }

                            if (Days[FirstDay])
                            {
                                int DayOfMonth = FirstDay + 1;
                                if (TryGetFutureDate(I, Month1, DayOfMonth, StartWeeklyDaily, DateTimeProvider, out NextDateString))
                                {
                                    // Break carries the hit out of the month and year loops;
                                    // NextDateString already holds the accepted text.
                                    Break = true;
                                    break;
                                }
                            }

                            K++;
                            FirstDay++;
                        }
                    }

                    if (Break)
                    {
                        break;
                    }

                    J++;
                    Month0++;
                }

                if (Break)
                {
                    break;
                }
            }

            return NextDateString;
        }

        /// <summary>
        /// Combines the given day with StartTime's hour, minute and second. It accepts the result
        /// only if it is strictly later than the provider's Now, so a moment equal to Now is
        /// rejected. An impossible date makes the DateTime constructor throw, which is reported as
        /// false. The text uses the current culture's short date and short time forms.
        /// </summary>
        private static bool TryGetFutureDate(int Year, int Month, int Day, DateTime StartTime, IDateTimeProvider DateTimeProvider,
            out string NextDate)
        {
            NextDate = string.Empty;
            try
            {
                DateTime DateTime = new DateTime(Year, Month, Day, StartTime.Hour, StartTime.Minute,
                    StartTime.Second);
                if (DateTimeProvider.Now < DateTime)
                {
                    NextDate = @"" + DateTime.ToShortDateString() + @"" + DateTime.ToShortTimeString();
                    return true;
                }
            }
            catch (Exception)
            {
                return false;
            }

            return false;
        }

        /// <summary>
        /// Expands bits 0–6 into a Monday-first array matching GetDayIndex; for example, 0b0000101
        /// gives Monday and Wednesday.
        /// </summary>
        private static bool[] GetDaysOfWeek(long DaysOfWeek)
        {
            return new bool[]
            {
                (DaysOfWeek & 1) != 0,
                (DaysOfWeek & (1 << 1)) != 0,
                (DaysOfWeek & (1 << 2)) != 0,
                (DaysOfWeek & (1 << 3)) != 0,
                (DaysOfWeek & (1 << 4)) != 0,
                (DaysOfWeek & (1 << 5)) != 0,
                (DaysOfWeek & (1 << 6)) != 0
            };
        }

        /// <summary>
        /// Maps to a Monday-first index 0–6, unlike System.DayOfWeek, which numbers Sunday as 0.
        /// GetDayOfWeek is the inverse.
        /// </summary>
        private static int GetDayIndex(DayOfWeek DayOfWeek)
        {
            switch (DayOfWeek)
            {
                case System.DayOfWeek.Monday:
                    return 0;
                case System.DayOfWeek.Tuesday:
                    return 1;
                case System.DayOfWeek.Wednesday:
                    return 2;
                case System.DayOfWeek.Thursday:
                    return 3;
                case System.DayOfWeek.Friday:
                    return 4;
                case System.DayOfWeek.Saturday:
                    return 5;
                case System.DayOfWeek.Sunday:
                    return 6;
                default:
                    return -1;
            }
        }

        /// <summary>
        /// Any index outside 0–6 throws ArgumentException, so callers wrap the index first.
        /// </summary>
        private static DayOfWeek GetDayOfWeek(int DayIndex)
        {
            switch (DayIndex)
            {
                case 0:
                    return System.DayOfWeek.Monday;
                case 1:
                    return System.DayOfWeek.Tuesday;
                case 2:
                    return System.DayOfWeek.Wednesday;
                case 3:
                    return System.DayOfWeek.Thursday;
                case 4:
                    return System.DayOfWeek.Friday;
                case 5:
                    return System.DayOfWeek.Saturday;
                case 6:
                    return System.DayOfWeek.Sunday;
                default:
                    throw new ArgumentException();
            }
        }

        /// <summary>
        /// Finds the first selected day in the week beginning at LastExecutionComputerTime, which
        /// GetNextWeeklyDate always passes as a Monday at midnight plus whole weeks. It returns
        /// that day plus LastExecutionTime's time of day. It returns null when the week is wholly
        /// past or no selected day remains.
        /// </summary>
        private static DateTime? GetNextWeekDay(DateTime LastExecutionComputerTime, int IndivualDay, DateTime LastExecutionTime,
            IDateTimeProvider DateTimeProvider)
        {
            DateTime Now = DateTimeProvider.Now;
            //don't compute days in the past
            if (Now > LastExecutionComputerTime.AddDays(7))
            {
                return null;
            }

            // Inside the running week, days before today are cleared, and today as well once its
            // run time has passed. For example, on a Wednesday at 10:00 with run time 09:00,
            // Result is true and ~7 clears Monday to Wednesday. A mask of 0b0000101 then becomes 0
            // and null follows.
            if (Now > LastExecutionComputerTime && Now < LastExecutionComputerTime.AddDays(7))
            {
                bool Result = LastExecutionTime.TimeOfDay < Now.TimeOfDay;
                switch (Now.DayOfWeek)
                {
                    case System.DayOfWeek.Monday:
                        if (Result)
                        {
                            IndivualDay &= ~1;
                        }

                        break;
                    case System.DayOfWeek.Tuesday:
                        IndivualDay &= Result ? ~3 : ~1;
                        break;
                    case System.DayOfWeek.Wednesday:
                        IndivualDay &= Result ? ~7 : ~3;
                        break;
                    case System.DayOfWeek.Thursday:
                        IndivualDay &= Result ? ~15 : ~7;
                        break;
                    case System.DayOfWeek.Friday:
                        IndivualDay &= Result ? ~31 : ~15;
                        break;
                    case System.DayOfWeek.Saturday:
                        IndivualDay &= Result ? ~63 : ~31;
                        break;
                    case System.DayOfWeek.Sunday:
                        IndivualDay &= Result ? ~127 : ~63;
                        break;
                }
            }

            if (IndivualDay == 0)
            {
                return null;
            }

            DateTime? NextTime = null;
            // The lowest remaining bit wins, giving the earliest selected day; bit n adds n days
            // to the Monday.
            if ((IndivualDay & 1) != 0)
            {
                NextTime = LastExecutionComputerTime + LastExecutionTime.TimeOfDay;
            }
            else if ((IndivualDay & (1 << 1)) != 0)
            {
                NextTime = LastExecutionComputerTime.AddDays(1) + LastExecutionTime.TimeOfDay;
            }
            else if ((IndivualDay & (1 << 2)) != 0)
            {
                NextTime = LastExecutionComputerTime.AddDays(2) + LastExecutionTime.TimeOfDay;
            }
            else if ((IndivualDay & (1 << 3)) != 0)
            {
                NextTime = LastExecutionComputerTime.AddDays(3) + LastExecutionTime.TimeOfDay;
            }
            else if ((IndivualDay & (1 << 4)) != 0)
            {
                NextTime = LastExecutionComputerTime.AddDays(4) + LastExecutionTime.TimeOfDay;
            }
            else if ((IndivualDay & (1 << 5)) != 0)
            {
                NextTime = LastExecutionComputerTime.AddDays(5) + LastExecutionTime.TimeOfDay;
            }
            else if ((IndivualDay & (1 << 6)) != 0)
            {
                NextTime = LastExecutionComputerTime.AddDays(6) + LastExecutionTime.TimeOfDay;
            }

            return NextTime;
        }

        /// <summary>
        /// Moves both the anchor and the reference date back to their weeks' Mondays and counts the
        /// whole weeks between them. It then searches the target week with GetNextWeekDay, or the
        /// week after it if nothing there is still ahead.
        /// </summary>
        private static string GetNextWeeklyDate(DateTime LastExecutionComputerTime, int NextWeek, int DayIndex,
            DateTime StartWeeklyDaily,
            DateTime LastExecutionTime, IDateTimeProvider DateTimeProvider)
        {
            // Each step goes back 23.5 hours, less than a day, so it never steps over Monday. For
            // example, Wednesday 10:00 goes to Tuesday 10:30, then Monday 11:00, and Date gives
            // Monday 00:00.
            while (StartWeeklyDaily.DayOfWeek != System.DayOfWeek.Monday)
            {
                StartWeeklyDaily = StartWeeklyDaily.Subtract(new TimeSpan(23, 30, 0));
            }

            //ignore hours
            StartWeeklyDaily = StartWeeklyDaily.Date;
            DateTime CurrentTIme = LastExecutionComputerTime;
            while (CurrentTIme.DayOfWeek != System.DayOfWeek.Monday)
            {
                CurrentTIme = CurrentTIme.Subtract(new TimeSpan(23, 30, 0));
            }

            //ignore hours
            CurrentTIme = CurrentTIme.Date;
            // Both ends are Mondays at midnight, so the span is whole weeks; for example, 21 days
            // gives Round(3) + 0.25 = 3.25, truncated to 3.
            TimeSpan span = CurrentTIme - StartWeeklyDaily;
            //add 0.25 rounding
            int TotalWeeks = (int) (Math.Round(span.TotalDays/7) + 0.25);
            // Value makes TotalWeeks + Value one less than a multiple of NextWeek. For example,
            // NextWeek 2 with TotalWeeks 3 gives ModWeeks 1 and Value 0, this week. TotalWeeks 4
            // gives Value 1, next week.
            int ModWeeks = NextWeek <= 0 ? 0 : TotalWeeks%NextWeek;
            int Value = NextWeek - ModWeeks - 1;
            DateTime? NextValue = GetNextWeekDay(CurrentTIme.AddDays(Value*7), DayIndex, LastExecutionTime, DateTimeProvider)
                                  ?? GetNextWeekDay(CurrentTIme.AddDays(Value*7 + 7), DayIndex, LastExecutionTime, DateTimeProvider);

            if (!NextValue.HasValue)
            {
                return string.Empty;
            }

            string Day;
            // The day found is checked once more against Now with LastExecutionTime's time; if
            // that check fails, Day is empty.
            TryGetFutureDate(NextValue.Value.Year, NextValue.Value.Month, NextValue.Value.Day, LastExecutionTime, DateTimeProvider,
                out Day);
            return Day;
        }

        /// <summary>
        /// Span is the rounded number of days from StartContinuousPeriod to today. Value is the
        /// number of days until the next count that is one less than a multiple of the interval.
        /// For example, interval 3 with Span 4 gives ModWeeks 1 and Value 1, tomorrow; Span 5 gives
        /// Value 0, today.
        /// </summary>
        private static string GetNextDailyDate(DateTime StartContinuousPeriod, int RepeatOccurrencesContinuous,
            DateTime StartWeeklyDailyTime,
            IDateTimeProvider DateTimeProvider)
        {
            DateTime DateTime = DateTimeProvider.Now.Date;
            string Date;
            int Span = (int) (Math.Round((DateTime - StartContinuousPeriod).TotalDays) + 0.25);
            int ModWeeks = RepeatOccurrencesContinuous <= 0 ? 0 : Span%RepeatOccurrencesContinuous;
            int Value = RepeatOccurrencesContinuous - ModWeeks - 1;
            //it could happen that start time (of the block) is in the past time 
            if (StartWeeklyDailyTime.TimeOfDay < DateTimeProvider.Now.TimeOfDay)
            {
                // When today's run time has already passed, the target moves one day later; for
                // example, Value 0 at 10:00 with run time 09:00 becomes 1.
                Value++;
            }

            try
            {
                // AddDays throws if the result leaves DateTime's range, and the catch then returns
                // its fixed text instead of a date.
                DateTime DailyTime = DateTime.AddDays(Value);
                TryGetFutureDate(DailyTime.Year, DailyTime.Month, DailyTime.Day, StartWeeklyDailyTime, DateTimeProvider, out Date);
                return Date;
            }
            catch (Exception)
            {
                return @"Empty String";
            }
        }

        /// <summary>
        /// Uses EventTime's calendar day with StartWeeklyDailyTime's time of day. The text is empty
        /// once that moment is not after Now.
        /// </summary>
        private static string GetOnceDate(DateTime EventTime, DateTime StartWeeklyDailyTime, IDateTimeProvider DateTimeProvider)
        {
            string Date;
            TryGetFutureDate(EventTime.Year, EventTime.Month, EventTime.Day, StartWeeklyDailyTime, DateTimeProvider, out Date);
            return Date;
        }
    }
}
