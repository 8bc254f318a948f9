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
			// DateTime.Now carries the current hour and minute.
			DateTime today = DateTime.Now;
			return new DateTime(1, 1, 1, today.Hour, today.Minute, 0);
		}
	}
}
