/*
 * Declares the shared property descriptors of a time-configurable block: a period enum defaulting
 * to Once, date descriptors defaulting to today, Int64 values and a bool defaulting to zero and
 * false, and start and end times of day. All are declared with full access, and the static
 * constructor then hides every one of them from the property grid. Because the fields are static
 * readonly, each default, including today's date and the current time of day, is computed once
 * when the type is initialized and not each time a block is created.
 */
using System;
using SympholightCore.Workflow.Blocks.Data;
using SympholightCore.Workflow.FactoryImpl;
using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.Descriptors;

namespace SympholightCore.Workflow.Blocks.Misc.Model
{
	public static class TimeConfigurableBlock
	{
		public static readonly EnumBlockPropertyDescriptor<Period> PropertyPeriod = new EnumBlockPropertyDescriptor<Period>(
			A.OPS.K(97317),
			A.OPS.K(97317),
			Period.Once,
			WorkflowPropertyAccess.FullAccess,
			A.OPS.K(22827));
		/// <summary>
		/// DateTime.Today carries no time of day, so this default is midnight of the day the type
		/// was first initialized.
		/// </summary>
		public static readonly DateTimeBlockPropertyDescriptor PropertySpecificDate = new DateTimeBlockPropertyDescriptor(
			A.OPS.K(97330),
			A.OPS.K(97355),
			DateTime.Today,
			WorkflowPropertyAccess.FullAccess,
			A.OPS.K(22827));
		public static readonly Int64BlockPropertyDescriptor PropertyDayPeriod = new Int64BlockPropertyDescriptor(
			A.OPS.K(97382),
			A.OPS.K(97401),
			0L,
			WorkflowPropertyAccess.FullAccess,
			A.OPS.K(22827));
		public static readonly DateTimeBlockPropertyDescriptor PropertyDayPeriodStart = new DateTimeBlockPropertyDescriptor(
			A.OPS.K(97440),
			A.OPS.K(97469),
			DateTime.Today,
			WorkflowPropertyAccess.FullAccess,
			A.OPS.K(22827));
		public static readonly Int64BlockPropertyDescriptor PropertyWeekPeriod = new Int64BlockPropertyDescriptor(
			A.OPS.K(97508),
			A.OPS.K(97529),
			0L,
			WorkflowPropertyAccess.FullAccess,
			A.OPS.K(22827));
		public static readonly Int64BlockPropertyDescriptor PropertySpecificWeekdays = new Int64BlockPropertyDescriptor(
			A.OPS.K(97570),
			A.OPS.K(97603),
			0L,
			WorkflowPropertyAccess.FullAccess,
			A.OPS.K(22827));
		public static readonly Int64BlockPropertyDescriptor PropertySpecificMonths = new Int64BlockPropertyDescriptor(
			A.OPS.K(97648),
			A.OPS.K(97677),
			0L,
			WorkflowPropertyAccess.FullAccess,
			A.OPS.K(22827));
		public static readonly BoolBlockPropertyDescriptor PropertyMonthlyUsesSpecificDays = new BoolBlockPropertyDescriptor(
			A.OPS.K(97718),
			A.OPS.K(97765),
			false,
			WorkflowPropertyAccess.FullAccess,
			A.OPS.K(22827));
		public static readonly Int64BlockPropertyDescriptor PropertyMonthOrdinal = new Int64BlockPropertyDescriptor(
			A.OPS.K(97818),
			A.OPS.K(97843),
			0L,
			WorkflowPropertyAccess.FullAccess,
			A.OPS.K(22827));
		public static readonly Int64BlockPropertyDescriptor PropertySpecificDays = new Int64BlockPropertyDescriptor(
			A.OPS.K(97884),
			A.OPS.K(97909),
			0L,
			WorkflowPropertyAccess.FullAccess,
			A.OPS.K(22827));
		public static readonly Int64BlockPropertyDescriptor PropertyMonthSpecificWeekdays = new Int64BlockPropertyDescriptor(
			A.OPS.K(97972),
			A.OPS.K(98015),
			0L,
			WorkflowPropertyAccess.FullAccess,
			A.OPS.K(22827));
		/// <summary>
		/// The default keeps only the hour and minute of the clock at type initialization, on 1
		/// January of year 1, with seconds zeroed by DayTimeHelper.
		/// </summary>
		public static readonly DayTimeBlockPropertyDescriptor PropertyStartTime = new DayTimeBlockPropertyDescriptor(
			A.OPS.K(98088),
			A.OPS.K(98107),
			DayTimeHelper.GetCurrentDayTime(),
			WorkflowPropertyAccess.FullAccess,
			A.OPS.K(22827));
		/// <summary>
		/// The end default is the start default plus one day minus one millisecond: at 14:05 the
		/// start is 0001-01-01 14:05:00 and the end becomes 0001-01-02 14:04:59.999, so its time of
		/// day sits just before the start time and the span is one full day.
		/// </summary>
		public static readonly DayTimeBlockPropertyDescriptor PropertyEndTime = new DayTimeBlockPropertyDescriptor(
			A.OPS.K(98128),
			A.OPS.K(98143),
			DayTimeHelper.GetCurrentDayTime().Add(new TimeSpan(1, 0, 0, 0)).Subtract(new TimeSpan(0, 0, 0, 0, 1)),
			WorkflowPropertyAccess.FullAccess,
			A.OPS.K(22827));

		/// <summary>
		/// C# runs all the static field initializers above before this body, so every descriptor
		/// already exists when its attribute is added.
		/// </summary>
		static TimeConfigurableBlock()
		{
			PropertyPeriod.AddAttributes(
				new BlockPropertyPropertyGridVisibleAttribute(false));
			PropertySpecificDate.AddAttributes(
				new BlockPropertyPropertyGridVisibleAttribute(false));
			PropertyDayPeriod.AddAttributes(
				new BlockPropertyPropertyGridVisibleAttribute(false));
			PropertyDayPeriodStart.AddAttributes(
				new BlockPropertyPropertyGridVisibleAttribute(false));
			PropertyWeekPeriod.AddAttributes(
				new BlockPropertyPropertyGridVisibleAttribute(false));
			PropertySpecificWeekdays.AddAttributes(
				new BlockPropertyPropertyGridVisibleAttribute(false));
			PropertySpecificMonths.AddAttributes(
				new BlockPropertyPropertyGridVisibleAttribute(false));
			PropertyMonthlyUsesSpecificDays.AddAttributes(
				new BlockPropertyPropertyGridVisibleAttribute(false));
			PropertyMonthOrdinal.AddAttributes(
				new BlockPropertyPropertyGridVisibleAttribute(false));
			PropertySpecificDays.AddAttributes(
				new BlockPropertyPropertyGridVisibleAttribute(false));
			PropertyMonthSpecificWeekdays.AddAttributes(
				new BlockPropertyPropertyGridVisibleAttribute(false));
			PropertyStartTime.AddAttributes(
				new BlockPropertyPropertyGridVisibleAttribute(false));
			PropertyEndTime.AddAttributes(
				new BlockPropertyPropertyGridVisibleAttribute(false));
		}
	}
}
