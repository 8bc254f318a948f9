using System;

namespace SympholightCore.Workflow.FactoryImpl
{
	internal static class DayTimeHelper
	{
		/// <summary>
		/// Returns the current hour and minute on 1 January of year 1, so only the time of day
		/// matters.
		/// </summary>
		public static DateTime GetCurrentDayTime()
		{
			// DateTime.Today is midnight, so hour and minute are always 0 here.
			DateTime today = DateTime.Today;
			return new DateTime(1, 1, 1, today.Hour, today.Minute, 0);
		}
	}
}
