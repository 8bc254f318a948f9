/*
 * Defines runtime blocks for the workflow engine and the factories that create them. Each block
 * does its work in RunInternal and reports any upstream blocks it still waits on through
 * waitingForBlocks. The startup trigger fires an event port when the engine starts or a show file
 * finishes loading. The junction copies one input to its other ports. The add/subtract block folds
 * its operands into a long or double result using an operator string. The time trigger checks a
 * daily time window and a once, daily, weekly or monthly schedule on each timer tick, and
 * EventBlockDefinition builds a block type with an event input port.
 */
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

	/// <summary>
	/// Fires its started port from engine and show-file events rather than from scheduling, and
	/// uses hasFired so that only one successful trigger happens in the block's lifetime.
	/// </summary>
	internal sealed class StartupTriggerRuntimeBlock : RuntimeBlock
	{
		private readonly ShowFileManager showFileManager;
		private readonly EngineCore engineCore;
		private readonly RuntimeEventOutPort startedPort;
		private bool hasFired;

		public StartupTriggerRuntimeBlock(RuntimeWorkflowModel workflow, INotifyInitialized initializer, Guid id, object tag, ShowFileManager fileManager, EngineCore core, WorkflowScheduleModes scheduleMode, Guid parentId) : base(workflow, initializer, AEB.H, id, tag, scheduleMode, parentId, null)
		{
			showFileManager = fileManager;
			engineCore = core;
			startedPort = (RuntimeEventOutPort)GetPort(AEB.ajh);

			// Both events go to the same handler, so whichever comes first can fire the port and a
			// later one finds hasFired already set.
			engineCore.Started += OnReady;
			showFileManager.FinishLoad += OnReady;
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();
			// Unsubscribing stops events raised by the engine and the file manager from reaching a
			// destroyed block.
			engineCore.Started -= OnReady;
			showFileManager.FinishLoad -= OnReady;
		}

		protected override bool RunInternal(object initiator, object initiatorDescriptor, RuntimePort remoteInitiator, out List<RuntimeBlock> waitingForBlocks, ref bool blockRequestedReschedule)
		{
			// There is nothing to compute when the block is scheduled, because the port is fired
			// only through OnReady.
			waitingForBlocks = null;
			return true;
		}

		private void OnReady(object sender, EventArgs args)
		{
			EA(FireOnce);
		}

		private void FireOnce()
		{
			// hasFired stores the return value of Trigger, so if Trigger returns false, the next
			// Started or FinishLoad event tries again.
			if (hasFired == false)
				hasFired = startedPort.Trigger();
		}
	}

	internal sealed class StartupTriggerBlockFactory : RuntimeBlockFactory
	{
		private readonly ShowFileManager showFileManager;
		private readonly EngineCore engineCore;

		public StartupTriggerBlockFactory(ShowFileManager fileManager, EngineCore core) : base(AEB.H)
		{
			showFileManager = fileManager;
			engineCore = core;
		}

		internal override RuntimeBlock CreateRuntimeBlock(RuntimeWorkflowModel workflow, INotifyInitialized initializer, Guid id, object tag, WorkflowScheduleModes scheduleMode, Guid parentId)
		{
			return new StartupTriggerRuntimeBlock(workflow, initializer, id, tag, showFileManager, engineCore, scheduleMode, parentId);
		}
	}

	/// <summary>
	/// Forwards a single input: a data value goes to every other data port of the same type, and an
	/// event goes to every event out port.
	/// </summary>
	internal sealed class JunctionRuntimeBlock : RuntimeBlock
	{
		public JunctionRuntimeBlock(RuntimeWorkflowModel workflow, INotifyInitialized initializer, Guid id, object tag, WorkflowScheduleModes scheduleMode, Guid parentId) : base(workflow, initializer, CEB.ajk, id, tag, scheduleMode, parentId, null)
		{
		}

		protected override bool RunInternal(object initiator, object initiatorDescriptor, RuntimePort remoteInitiator, out List<RuntimeBlock> waitingForBlocks, ref bool blockRequestedReschedule)
		{
			bool handled = false;
			waitingForBlocks = null;

			var dataPort = GetPort(EHC.H(107682)) as RuntimeDataPort;
			if (dataPort != null) {
				handled = true;

				// If upstream blocks have no value yet, GetValue fills waitingForBlocks; nothing
				// is then distributed and the list is handed back to the caller.
				dataPort.GetValue(dataPort, out var value, out waitingForBlocks);

				if (waitingForBlocks == null)
					Distribute(dataPort, value);
			}
			else if (GetPort(EHC.H(88331)) is WLE) {
				handled = true;

				for (int index = 0; index < Ports.Count; index++) {
					(Ports[index] as RuntimeEventOutPort)?.Trigger();
				}
			}
			
			// Returns false when the block has neither the data port nor the event port, so the
			// caller can see that the run did nothing.
			return handled;
		}

		private void Distribute(RuntimeDataPort source, object value)
		{
			// Chooses the generic instantiation that matches the source's data type; for a type
			// not listed here, no port is written.
			if (source.DataType == DoubleBlockProperty.Type)
				Distribute<double>(source, value);
			else if (source.DataType == WWE.H)
				Distribute<long>(source, value);
			else if (source.DataType == ZWE.H)
				Distribute<string>(source, value);
			else if (source.DataType == MWE.H)
				Distribute<bool>(source, value);
			else if (source.DataType == DWE.H)
				Distribute<DateTime>(source, value);
		}

		private void Distribute<T>(RuntimeDataPort source, object value)
		{
			for (int index = 0; index < Ports.Count; index++) {
				// Any port that is not a data port of the same type is skipped.
				var port = Ports[index] as RuntimeDataPort<T>;

				// Skipping the source keeps the value from being written back into the port it was
				// read from.
				if (port != null && (object)port != source)
					port.SetValueFromOwner(this, (T)value);
			}
		}
	}

	internal sealed class JunctionBlockFactory : RuntimeBlockFactory
	{
		/// <summary>
		/// One shared instance; the constructor is private.
		/// </summary>
		public static JunctionBlockFactory Instance = new JunctionBlockFactory();

		private JunctionBlockFactory() : base(CEB.ajk)
		{
		}

		internal override RuntimeBlock CreateRuntimeBlock(RuntimeWorkflowModel workflow, INotifyInitialized initializer, Guid id, object tag, WorkflowScheduleModes scheduleMode, Guid parentId)
		{
			return new JunctionRuntimeBlock(workflow, initializer, id, tag, scheduleMode, parentId);
		}
	}

	/// <summary>
	/// Adds and subtracts any number of operands, each taken from a property or a data port. The
	/// result uses long or double arithmetic, depending on the types of the operand and result
	/// ports and properties.
	/// </summary>
	internal sealed class AddSubtractRuntimeBlock : TLE
	{
		private readonly JLE operatorsProperty;
		/// <summary>
		/// Holds one delegate per operator character, built together with doubleOperations by
		/// BuildOperations; Accumulate requires the count to equal operandCount.
		/// </summary>
		private readonly List<Func<long, object, long>> longOperations;
		private readonly List<Func<double, object, double>> doubleOperations;
		private int operandCount;
		private IBlockDataType resultType;

		/// <summary>
		/// Only moves up: from LZE.lv it accepts any value, otherwise it accepts only RZE.lw (the
		/// type used with double arithmetic). So once RZE.lw is set, a later assignment of LZE.lv
		/// is ignored.
		/// </summary>
		private IBlockDataType ResultType {
			get { return this.resultType; }
			set { if (this.resultType == LZE.lv) this.resultType = value; else if (value == RZE.lw) this.resultType = value; }
		}

		protected override bool RunInternal(object initiator, object initiatorDescriptor, RuntimePort remoteInitiator, out List<RuntimeBlock> waitingForBlocks, ref bool blockRequestedReschedule)
		{
			waitingForBlocks = null;
			// The descriptor is cast as double, but SetResult checks the port's actual DataType
			// before writing to it.
			var resultPort = GetPort<double, double>((DataPortDescriptor<double, double>)FEB.ajr);

			if (ResultType == RZE.lw) {
				var doubleResult = 0.0;
				Accumulate(ref waitingForBlocks, ref doubleResult, doubleOperations);
				if (waitingForBlocks == null)
					SetResult(resultPort, doubleResult);
			}
			else if (ResultType == LZE.lv) {
				var longResult = 0L;
				Accumulate(ref waitingForBlocks, ref longResult, longOperations);
				if (waitingForBlocks == null)
					SetResult(resultPort, longResult);
			}

			// Returns true even when operands are still pending; the caller learns about those
			// from waitingForBlocks.
			return true;
		}

		protected override void OnPropertyChanged(RuntimeBlockProperty property)
		{
			if (property.Descriptor == FEB.ajs) {
				// The operand count follows the length of the operator string, so "+-+" gives
				// three operands.
				operandCount = operatorsProperty.Value.Length;
				BuildOperations();
			}
			else {
				// Any other property change, such as an operand value, reschedules the block so
				// that the result is recomputed.
				Owner.ScheduleBlock(this);
			}
		}

		protected override void OnPortCreated(RuntimePort port)
		{
			base.OnPortCreated(port);
			// Adding or removing ports and properties can change the operand types, so the result
			// type is recomputed after each such change.
			UpdateResultType();
		}

		protected override void OnPortRemoved(RuntimePort port)
		{
			base.OnPortRemoved(port);
			UpdateResultType();
		}

		protected override void OnPropertyCreated(RuntimeBlockProperty property)
		{
			base.OnPropertyCreated(property);
			UpdateResultType();
		}

		protected override void OnPropertyRemoved(RuntimeBlockProperty property)
		{
			base.OnPropertyRemoved(property);
			UpdateResultType();
		}

		private void SetResult<T>(RuntimeDataPort port, T value)
		{
			// Converts to the port's own type whatever T is, so a double total written to an
			// LZE.lv port goes through Convert.ToInt64, which rounds to the nearest value with
			// ties to even (2.5 becomes 2).
			if (port.DataType == RZE.lw)
				((RuntimeDataPort<double>)port).SetValueFromOwner(this, Convert.ToDouble(value));
			else if (port.DataType == LZE.lv)
				((RuntimeDataPort<long>)port).SetValueFromOwner(this, Convert.ToInt64(value));
		}

		private void BuildOperations()
		{
			longOperations.Clear();
			doubleOperations.Clear();

			for (int index = 0; index < operatorsProperty.Value.Length; index++) {
				// '+' adds and every other character subtracts. The total starts at 0, so "-+"
				// applied to 4 and 10 gives 0 - 4 + 10 = 6.
				if (operatorsProperty.Value[index] == '+') {
					longOperations.Add((total, operand) => total + Convert.ToInt64(operand));
					doubleOperations.Add((total, operand) => total + Convert.ToDouble(operand));
				}
				else {
					longOperations.Add((total, operand) => total - Convert.ToInt64(operand));
					doubleOperations.Add((total, operand) => total - Convert.ToDouble(operand));
				}
			}
		}

		private object GetOperandValue(int operandIndex, out List<RuntimeBlock> waitingForBlocks)
		{
			waitingForBlocks = null;
			object value = null;

			for (int propertyIndex = 0; propertyIndex < Properties.Count; propertyIndex++) {
				var property = Properties[propertyIndex];
				// Skips the operator-string property and WME.dx, which hold no operand.
				if (property.Descriptor != FEB.ajs && property.Descriptor != WME.dx) {
					// The identifier text from index 11 onward is read as a 1-based operand
					// number, so a suffix of "2" maps to operand index 1.
					int propertyOperand = int.Parse(property.Identifier.Substring(11)) - 1;
					if (operandIndex == propertyOperand) {
						value = property.Value;
						break;
					}
				}
			}

			// A property value takes priority; ports are checked only when no property matched or
			// its value was null.
			if (value == null) {
				for (int portIndex = 0; portIndex < Ports.Count; portIndex++) {
					var port = Ports[portIndex] as RuntimeDataPort;
					// The result port is left out, because it is the output and not an operand.
					if (port != null && FEB.ajr != port.PortDescriptor) {
						int portOperand = int.Parse(port.Identifier.Substring(11)) - 1;
						if (operandIndex == portOperand) {
							port.GetValue(port, out value, out waitingForBlocks);
							break;
						}
					}
				}
			}

			return value;
		}

		private void Accumulate<T>(ref List<RuntimeBlock> waitingForBlocks, ref T total, List<Func<T, object, T>> operations)
		{
			// Stops if the operator list and operandCount disagree, since an operand without an
			// operation would have nothing to apply.
			if (operations.Count != operandCount) {
				throw new ArgumentException(EHC.H(112157));
			}

			for (int index = 0; index < operandCount; index++) {
				List<RuntimeBlock> operandWaiting;
				object operand = GetOperandValue(index, out operandWaiting);

				// An operand that is not ready is left out of the total and its blockers are
				// collected; the caller discards the total whenever any blocker exists. A new list
				// is created so that AddRange never changes the list returned by GetValue.
				if (operandWaiting == null)
					total = operations[index](total, operand);
				else if (waitingForBlocks == null)
					waitingForBlocks = new List<RuntimeBlock>(operandWaiting);
				else
					waitingForBlocks.AddRange(operandWaiting);
			}
		}

		private void UpdateResultType()
		{
			// Writes the field directly and bypasses the upward-only setter, so every scan starts
			// again from LZE.lv.
			resultType = LZE.lv;

			foreach (var port in Ports) {
				RuntimeDataPort dataPort = port as RuntimeDataPort;
				// Looks only at operand ports (identifiers that contain the EHC text) and at the
				// result port.
				if (dataPort != null && (dataPort.Identifier.Contains(EHC.H(112453)) || dataPort.PortDescriptor == FEB.ajr)) {
					if (dataPort.DataType == RZE.lw) {
						ResultType = RZE.lw;
						break;
					}

					if (dataPort.DataType == LZE.lv)
						ResultType = LZE.lv;
				}
			}

			// Properties are checked only when the ports have not already set RZE.lw.
			if (resultType != RZE.lw) {
				foreach (var property in Properties) {
					if (property.Identifier.Contains(EHC.H(112453))) {
						if (property.Descriptor.Type == RZE.lw) {
							ResultType = RZE.lw;
							break;
						}

						if (property.Descriptor.Type == LZE.lv)
							ResultType = LZE.lv;
					}
				}
			}
		}
	}

	internal sealed class AddSubtractBlockFactory : RuntimeBlockFactory
	{
		public static AddSubtractBlockFactory Instance = new AddSubtractBlockFactory();

		private AddSubtractBlockFactory() : base(FEB.H)
		{
		}

		internal override RuntimeBlock CreateRuntimeBlock(RuntimeWorkflowModel workflow, INotifyInitialized initializer, Guid id, object tag, WorkflowScheduleModes scheduleMode, Guid parentId)
		{
			return new AddSubtractRuntimeBlock(workflow, initializer, id, tag, scheduleMode, parentId);
		}
	}

	/// <summary>
	/// Fires its trigger port on timer ticks that fall inside a time-of-day window and match the
	/// chosen period. It fires at most once for each continuous stretch of due ticks.
	/// </summary>
	internal class TimeTriggerRuntimeBlock : RuntimeBlock
	{
		private readonly IDateTimeProvider dateTimeProvider;
		private readonly RuntimeEventOutPort triggerPort;
		private readonly FLE<Period> periodProperty;
		private readonly GLE onceDateProperty;
		private readonly QLE dailyIntervalProperty;
		private readonly GLE startDateProperty;
		private readonly QLE weeklyIntervalProperty;
		private readonly QLE weekDaysProperty;
		private readonly QLE monthsProperty;
		private readonly YLE useDaysOfMonthProperty;
		private readonly QLE weeksOfMonthProperty;
		private readonly QLE daysOfMonthProperty;
		private readonly QLE monthWeekDaysProperty;
		private readonly HLE startTimeProperty;
		private readonly HLE endTimeProperty;
		private bool hasTriggered;

		public event EventHandler TriggerStateChanged;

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

			// Editing any property clears the flag, so a changed schedule can fire again during
			// the current due stretch.
			hasTriggered = false;
		}

		protected override void OnTimerElapsed(long eventTimeInMicros)
		{
			// hasTriggered, set in RunInternal, blocks repeat firing while IsDue stays true; the
			// first tick that is not due clears it so that the next stretch can fire.
			if (IsDue()) {
				if (!hasTriggered)
					base.EA(periodProperty);
			}
			else {
				hasTriggered = false;
			}
		}

		private bool IsDue()
		{
			var period = periodProperty.Value;

			// The window is built on today's date, using only the time-of-day parts of the start
			// and end properties.
			DateTime windowStart = dateTimeProvider.Now.Date.Add(startTimeProperty.Value.TimeOfDay);
			DateTime windowEnd = dateTimeProvider.Now.Date.Add(endTimeProperty.Value.TimeOfDay);

			// An end time at or before the start time crosses midnight: a start of 22:00 and an
			// end of 02:00 move the end to 02:00 tomorrow, and equal times give a 24-hour window.
			if (windowEnd <= windowStart)
				windowEnd = windowEnd.AddDays(1.0);

			if (dateTimeProvider.Now < windowStart)
				return false;
			else if (dateTimeProvider.Now > windowEnd)
			{
				// Listeners are notified on every tick after the window ends, while the method
				// still returns false.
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
					// A period value not handled above is never due.
					return false;
			}
		}

		private bool IsOnceDue()
		{
			// A once schedule is due on any tick on that calendar day that falls inside the
			// window.
			return (onceDateProperty.Value.Date == dateTimeProvider.Now.Date);
		}

		private bool IsDailyDue(DateTime startDate)
		{
			int interval = (int)dailyIntervalProperty.Value;
			// Adding 0.25 before truncating gives a whole day count. For a start on the 1st and
			// today the 7th, elapsed is 6, and with an interval of 3, 6 % 3 == 0, so the trigger
			// is due. An interval below 1 means every day.
			int elapsedDays = (int)(Math.Round((dateTimeProvider.Now.Date - startDate).TotalDays) + 0.25);

			if (interval < 1)
				return true;

			return elapsedDays % interval == 0;
		}

		private bool IsWeeklyDue(DateTime startDate)
		{
			int interval = (int)weeklyIntervalProperty.Value;

			int weekDays = (int)weekDaysProperty.Value;

			// Steps back 23.5 hours at a time until it reaches a Monday, then drops the time.
			// Weeks therefore run Monday to Sunday, and a Sunday maps to the Monday six days
			// before it.
			DateTime startMonday = startDate;
			while (startMonday.DayOfWeek != DayOfWeek.Monday)
				startMonday = startMonday.Subtract(new TimeSpan(23, 30, 0));
			startMonday = startMonday.Date;

			var currentMonday = dateTimeProvider.Now.Date;
			while (currentMonday.DayOfWeek != DayOfWeek.Monday)
				currentMonday = currentMonday.Subtract(new TimeSpan(23, 30, 0));
			currentMonday = currentMonday.Date;

			// Counts whole weeks between the two Mondays; Mondays 14 days apart give 2, which an
			// interval of 2 accepts.
			int elapsedWeeks = (int)(Math.Round((currentMonday - startMonday).TotalDays / 7.0) + 0.25);

			if (interval < 1 || elapsedWeeks % interval == 0)
			{
				switch (dateTimeProvider.Now.Date.DayOfWeek)
				{
					case DayOfWeek.Monday:
						// weekDays is a bit mask from Monday 0x01 to Sunday 0x40; 0x15 selects
						// Monday, Wednesday and Friday.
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
			// Month bit Month-1: January is 0x1 and March is 0x4.
			if ((months & (monthBit << (dateTimeProvider.Now.Date.Month - 1))) == 0)
				return false;


			if (useDaysOfMonthProperty.Value)
			{
				long daysOfMonth = daysOfMonthProperty.Value;
				const int dayBit = 1;
				// Day bit Day-1: the 1st is 0x1 and the 31st is bit 30.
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

				// Bits 0 to 3 of weeksOfMonth select weeks 1 to 4, and 0x10 selects the last week;
				// a date can match more than one of these.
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
			// Week n covers days 7n-6 to 7n. For the 15th and week 3, going back 21 days leaves
			// the month and going back 14 days does not, so the result is true.
			return (dateTimeProvider.Now.Date.Subtract(new TimeSpan(week * 7, 0, 0, 0)).Month != dateTimeProvider.Now.Date.Month && dateTimeProvider.Now.Date.Subtract(new TimeSpan((week - 1) * 7, 0, 0, 0)).Month == dateTimeProvider.Now.Date.Month);
		}

		private bool IsInLastWeekOfMonth()
		{
			// The last week is the final seven days of the month, which is days 24 to 30 in a
			// 30-day month.
			return (dateTimeProvider.Now.Date.Add(new TimeSpan(7, 0, 0, 0)).Month != dateTimeProvider.Now.Date.Month);
		}
	}

	internal sealed class TimeTriggerBlockFactory : RuntimeBlockFactory
	{
		private readonly IDateTimeProvider dateTimeProvider;

		/// <summary>
		/// Every block this factory creates gets the same provider, so the clock the schedule
		/// checks come from the caller.
		/// </summary>
		public TimeTriggerBlockFactory(IDateTimeProvider provider) : base(TimeTriggerBlock.Type)
		{
			dateTimeProvider = provider;
		}

		internal override RuntimeBlock CreateRuntimeBlock(RuntimeWorkflowModel workflow, INotifyInitialized initializer, Guid id, object tag, WorkflowScheduleModes scheduleMode, Guid parentId)
		{
			return new TimeTriggerRuntimeBlock(workflow, initializer, id, tag, scheduleMode, parentId, dateTimeProvider);
		}
	}

	internal static class EventBlockDefinition
	{
		public static readonly IBlockType Type;
		/// <summary>
		/// Static field initializers run before the body of the static constructor, so EventInPort
		/// is already set when it is placed in the port array.
		/// </summary>
		public static readonly EventInPortDescriptor EventInPort = new EventInPortDescriptor(EHC.H(112476), EHC.H(112499), null);

		static EventBlockDefinition()
		{
			IPortDescriptor[] ports = { JNE.aev, JNE.aew, EventInPort };

			Type = new YME(EHC.H(112528), EHC.H(112553), false, ports, null, null);
		}
	}
}
