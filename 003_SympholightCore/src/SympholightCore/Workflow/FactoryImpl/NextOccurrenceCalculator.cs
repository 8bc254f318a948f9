/*
 * Computes the next moment strictly after the provider's current time at which a schedule fires,
 * or null when none is found. GetNextOccurrence picks one of four strategies by Period; each one
 * settles on a calendar day and ends in CreateIfInFuture, which adds the time of day of startTime
 * and rejects past or impossible dates. Day sets arrive as bitmasks: for weekdays bit 0 is Monday
 * through bit 6 Sunday, for months bit 0 is January, for specific days bit 0 is day 1, and ordinal
 * bits 0 to 4 mean first to fourth occurrence and last.
 */
using System;
using Torverex.Base.Utils;
using SympholightCore.Workflow.Blocks.Data;

namespace SympholightCore.Workflow.FactoryImpl
{
	internal static class NextOccurrenceCalculator
	{
		/// <summary>
		/// Monthly ignores periodStart, Daily ignores the specific date, and any Period outside the
		/// four handled values yields null.
		/// </summary>
		public static DateTime? GetNextOccurrence(Period period, DateTime periodStart, int dayPeriod, int weekPeriod, int weekdays, DateTime startTime, DateTime specificDate, int months, bool usesSpecificDays, long specificDays, long monthOrdinals, long monthWeekdays, IDateTimeProvider dateTimeProvider)
		{
			return period switch
			{
				Period.Once => GetNextOnce(specificDate, startTime, dateTimeProvider), 
				Period.Daily => GetNextDaily(periodStart, dayPeriod, startTime, dateTimeProvider), 
				Period.Weekly => GetNextWeekly(dateTimeProvider.Now.Date, weekPeriod, weekdays, periodStart, startTime, dateTimeProvider), 
				Period.Monthly => GetNextMonthly(startTime, months, usesSpecificDays, specificDays, monthOrdinals, monthWeekdays, dateTimeProvider), 
				_ => null, 
			};
		}

		private static DateTime? GetNextMonthly(DateTime startTime, int months, bool usesSpecificDays, long specificDays, long ordinals, long weekdays, IDateTimeProvider dateTimeProvider)
		{
			DateTime today = dateTimeProvider.Now.Date;
			int month = today.Month - 1;
			int year = today.Year;
			bool[] monthFlags = new bool[12];
			for (int i = 0; i < monthFlags.Length; i++)
			{
				// Only bits 0 to 11 are read; months = 5 (binary 101) marks January and March.
				if ((months & (1 << i)) != 0)
				{
					monthFlags[i] = true;
				}
			}
			if (usesSpecificDays)
			{
				return GetNextMonthlyByDays(month, monthFlags, year, today, startTime, specificDays, dateTimeProvider);
			}
			return GetNextMonthlyByWeekday(month, monthFlags, year, today, startTime, ordinals, weekdays, dateTimeProvider);
		}

		private static DateTime? GetNextMonthlyByWeekday(int startMonth, bool[] months, int year, DateTime today, DateTime startTime, long ordinals, long weekdays, IDateTimeProvider dateTimeProvider)
		{
			bool[] weekdayFlags = ToWeekdayFlags(weekdays);
			bool[] ordinalFlags = new bool[5];
			for (int i = 0; i < ordinalFlags.Length; i++)
			{
				if ((ordinals & (1 << i)) != 0L)
				{
					ordinalFlags[i] = true;
				}
			}
			int monthIndex = startMonth;
			// Thirteen passes starting at the current month cover the rest of this month, the
			// following eleven months and the same month one year later, with the year incremented
			// on wrap-around to January.
			for (int i = 0; i < months.Length + 1; i++, monthIndex++)
			{
				if (monthIndex >= months.Length)
				{
					monthIndex = 0;
					year++;
				}
				if (!months[monthIndex])
				{
					continue;
				}
				int month = monthIndex + 1;
				int firstDay = (month == today.Month && year == today.Year) ? today.Day : 1;
				int weekdayIndex = ToWeekdayIndex(new DateTime(year, month, firstDay).DayOfWeek);
				for (int k = 0; k < DateTime.DaysInMonth(year, month); k++, weekdayIndex++)
				{
					int dayOfMonth = firstDay + k;
					// The loop runs DaysInMonth times from firstDay, so in the current month it
					// would run past the end; this stops at the month's last day.
					if (dayOfMonth > DateTime.DaysInMonth(year, month))
					{
						break;
					}
					DateTime day = new DateTime(year, month, dayOfMonth);
					if (weekdayIndex == weekdayFlags.Length)
					{
						weekdayIndex = 0;
					}
					if (!weekdayFlags[weekdayIndex])
					{
						continue;
					}
					for (int ordinal = 0; ordinal < ordinalFlags.Length; ordinal++)
					{
						if (!ordinalFlags[ordinal])
						{
							continue;
						}
						bool matches;
						// Ordinals 0 to 3 select days 1-7, 8-14, 15-21 and 22-28, which hold the
						// first to fourth occurrence of a weekday; ordinal 4 selects the last
						// occurrence, where the date a week later is in another month, as for
						// Friday 29 March 2024.
						switch (ordinal)
						{
							case 0:
								matches = day.Day <= 7;
								break;
							case 1:
								matches = day.Day > 7 && day.Day <= 14;
								break;
							case 2:
								matches = day.Day > 14 && day.Day <= 21;
								break;
							case 3:
								matches = day.Day > 21 && day.Day <= 28;
								break;
							default:
								matches = day.AddDays(7.0).Month != day.Month;
								break;
						}
						if (ToDayOfWeek(weekdayIndex) != day.DayOfWeek || !matches)
						{
							continue;
						}
						// The first future match wins; a match today whose time has already passed
						// yields null and the scan moves on.
						DateTime? result = CreateIfInFuture(year, month, day.Day, startTime, dateTimeProvider);
						if (result.HasValue)
						{
							return result;
						}
					}
				}
			}
			return null;
		}

		private static DateTime? GetNextMonthlyByDays(int startMonth, bool[] months, int startYear, DateTime today, DateTime startTime, long days, IDateTimeProvider dateTimeProvider)
		{
			bool[] dayFlags = new bool[31];
			DateTime? result = null;
			for (int i = 0; i < dayFlags.Length; i++)
			{
				if ((days & (1 << i)) != 0L)
				{
					dayFlags[i] = true;
				}
			}
			// Nine consecutive years always include a leap year, so a day that exists only in some
			// years, such as 29 with only February selected, is still found.
			for (int year = startYear; year < startYear + 9; year++)
			{
				bool found = false;
				int monthIndex = ((year == startYear) ? startMonth : 0);
				for (int k = 0; k < months.Length; k++, monthIndex++)
				{
					if (monthIndex == months.Length)
					{
						break;
					}
					if (months[monthIndex])
					{
						int month = monthIndex + 1;
						int dayIndex = 0;
						// The scan starts at today only in the current month of the starting
						// year.
						if (today.Month == monthIndex + 1 && year == startYear)
						{
							dayIndex = today.Day - 1;
						}
						// The scan starts at today and wraps to day 1 within the same month; days
						// before today then fail CreateIfInFuture, as do days a month lacks, such
						// as 31 in April, because the DateTime constructor throws there.
						for (int l = 0; l < dayFlags.Length; l++, dayIndex++)
						{
							if (dayIndex == dayFlags.Length)
							{
								dayIndex = 0;
							}
							if (!dayFlags[dayIndex])
							{
								continue;
							}
							result = CreateIfInFuture(year, month, dayIndex + 1, startTime, dateTimeProvider);
							if (result.HasValue)
							{
								found = true;
								break;
							}
						}
					}
					if (found)
					{
						break;
					}
				}
				if (found)
				{
					break;
				}
			}
			return result;
		}

		/// <summary>
		/// Milliseconds of time are dropped, a moment equal to now is rejected, and any exception
		/// from an impossible or out-of-range date becomes null.
		/// </summary>
		private static DateTime? CreateIfInFuture(int year, int month, int day, DateTime time, IDateTimeProvider dateTimeProvider)
		{
			try
			{
				DateTime dateTime = new DateTime(year, month, day, time.Hour, time.Minute, time.Second);
				if (dateTimeProvider.Now < dateTime)
				{
					return dateTime;
				}
			}
			catch (Exception)
			{
				return null;
			}
			return null;
		}

		private static bool[] ToWeekdayFlags(long weekdays)
		{
			return new bool[7]
			{
				(weekdays & 1L) != 0L,
				(weekdays & 2L) != 0L,
				(weekdays & 4L) != 0L,
				(weekdays & 8L) != 0L,
				(weekdays & 0x10L) != 0L,
				(weekdays & 0x20L) != 0L,
				(weekdays & 0x40L) != 0L
			};
		}

		/// <summary>
		/// Gives a Monday-based index matching the bit order of the weekday masks; -1 only for
		/// values outside the DayOfWeek enum.
		/// </summary>
		private static int ToWeekdayIndex(DayOfWeek dayOfWeek)
		{
			return dayOfWeek switch
			{
				DayOfWeek.Monday => 0, 
				DayOfWeek.Tuesday => 1, 
				DayOfWeek.Wednesday => 2, 
				DayOfWeek.Thursday => 3, 
				DayOfWeek.Friday => 4, 
				DayOfWeek.Saturday => 5, 
				DayOfWeek.Sunday => 6, 
				_ => -1, 
			};
		}

		private static DayOfWeek ToDayOfWeek(int weekdayIndex)
		{
			return weekdayIndex switch
			{
				0 => DayOfWeek.Monday, 
				1 => DayOfWeek.Tuesday, 
				2 => DayOfWeek.Wednesday, 
				3 => DayOfWeek.Thursday, 
				4 => DayOfWeek.Friday, 
				5 => DayOfWeek.Saturday, 
				6 => DayOfWeek.Sunday, 
				_ => throw new ArgumentException(), 
			};
		}

		/// <summary>
		/// weekStart is a Monday at midnight. A week already fully past gives null, a future week
		/// keeps its mask unchanged, and in the current week days already over are masked out
		/// before the earliest remaining weekday is taken at startTime's time of day.
		/// </summary>
		private static DateTime? GetNextInWeek(DateTime weekStart, int weekdays, DateTime startTime, IDateTimeProvider dateTimeProvider)
		{
			DateTime now = dateTimeProvider.Now;
			if (now > weekStart.AddDays(7.0))
			{
				return null;
			}
			if (now > weekStart && now < weekStart.AddDays(7.0))
			{
				bool flag = startTime.TimeOfDay < now.TimeOfDay;
				switch (now.DayOfWeek)
				{
					case DayOfWeek.Monday:
						if (flag)
						{
							weekdays &= -2;
						}
						break;
					case DayOfWeek.Tuesday:
						weekdays &= ((!flag) ? (-2) : (-4));
						break;
					case DayOfWeek.Wednesday:
						// Each mask clears the bits of earlier weekdays, plus today's bit when
						// flag is set: on Wednesday, -4 (binary ...11111100) clears Monday and
						// Tuesday, while -8 also clears Wednesday.
						weekdays &= ((!flag) ? (-4) : (-8));
						break;
					case DayOfWeek.Thursday:
						weekdays &= ((!flag) ? (-8) : (-16));
						break;
					case DayOfWeek.Friday:
						weekdays &= ((!flag) ? (-16) : (-32));
						break;
					case DayOfWeek.Saturday:
						weekdays &= ((!flag) ? (-32) : (-64));
						break;
					case DayOfWeek.Sunday:
						weekdays &= ((!flag) ? (-64) : (-128));
						break;
				}
			}
			if (weekdays == 0)
			{
				return null;
			}
			DateTime? result = null;
			if ((weekdays & 1) != 0)
			{
				result = weekStart + startTime.TimeOfDay;
			}
			else if ((weekdays & 2) != 0)
			{
				result = weekStart.AddDays(1.0) + startTime.TimeOfDay;
			}
			else if ((weekdays & 4) != 0)
			{
				result = weekStart.AddDays(2.0) + startTime.TimeOfDay;
			}
			else if ((weekdays & 8) != 0)
			{
				result = weekStart.AddDays(3.0) + startTime.TimeOfDay;
			}
			else if ((weekdays & 0x10) != 0)
			{
				result = weekStart.AddDays(4.0) + startTime.TimeOfDay;
			}
			else if ((weekdays & 0x20) != 0)
			{
				result = weekStart.AddDays(5.0) + startTime.TimeOfDay;
			}
			else if ((weekdays & 0x40) != 0)
			{
				result = weekStart.AddDays(6.0) + startTime.TimeOfDay;
			}
			return result;
		}

		private static DateTime? GetNextWeekly(DateTime today, int weekPeriod, int weekdays, DateTime periodStart, DateTime startTime, IDateTimeProvider dateTimeProvider)
		{
			DateTime currentWeek = today;
			// Steps back 23.5 hours at a time, less than a day, so no Monday is skipped; Date then
			// drops the time of day the steps leave behind.
			while (periodStart.DayOfWeek != DayOfWeek.Monday)
			{
				periodStart = periodStart.Subtract(new TimeSpan(23, 30, 0));
			}
			periodStart = periodStart.Date;
			while (currentWeek.DayOfWeek != DayOfWeek.Monday)
			{
				currentWeek = currentWeek.Subtract(new TimeSpan(23, 30, 0));
			}
			currentWeek = currentWeek.Date;
			int weeks = (int)(Math.Round((currentWeek - periodStart).TotalDays / 7.0) + 0.25);
			int remainder = ((weekPeriod <= 0) ? 0 : (weeks % weekPeriod));
			// With weekPeriod 1 the offset is always 0, the current week; with weekPeriod 2, 3
			// weeks give remainder 1 and offset 0, while 4 weeks give remainder 0 and offset 1,
			// the following week.
			int offset = weekPeriod - remainder - 1;
			DateTime? next = GetNextInWeek(currentWeek.AddDays(offset * 7), weekdays, startTime, dateTimeProvider);
			if (!next.HasValue)
			{
				next = GetNextInWeek(currentWeek.AddDays(offset * 7 + 7), weekdays, startTime, dateTimeProvider);
			}
			if (!next.HasValue)
			{
				return null;
			}
			// Rebuilding through CreateIfInFuture keeps the result strictly after now and takes
			// the seconds of startTime.
			return CreateIfInFuture(next.Value.Year, next.Value.Month, next.Value.Day, startTime, dateTimeProvider);
		}

		private static DateTime? GetNextDaily(DateTime periodStart, int dayPeriod, DateTime startTime, IDateTimeProvider dateTimeProvider)
		{
			DateTime now = dateTimeProvider.Now;
			DateTime today = now.Date;
			int days = (int)(Math.Round((today - periodStart).TotalDays) + 0.25);
			int remainder = ((dayPeriod <= 0) ? 0 : (days % dayPeriod));
			// With dayPeriod 3 and 4 days elapsed, remainder 1 gives offset 1, tomorrow; if
			// startTime has already passed today, offset becomes 2.
			int offset = dayPeriod - remainder - 1;
			bool timePassed = startTime.TimeOfDay < dateTimeProvider.Now.TimeOfDay;
			if (timePassed)
			{
				offset++;
			}
			try
			{
				DateTime time = today.AddDays(offset);
				return CreateIfInFuture(time.Year, time.Month, time.Day, startTime, dateTimeProvider);
			}
			catch (Exception)
			{
			}
			return null;
		}

		private static DateTime? GetNextOnce(DateTime date, DateTime time, IDateTimeProvider dateTimeProvider)
		{
			// Takes the date of specificDate and the time of day of time; yields null once that
			// moment has passed.
			return CreateIfInFuture(date.Year, date.Month, date.Day, time, dateTimeProvider);
		}
	}
}
