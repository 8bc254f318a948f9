/*
 * Runtime blocks for a workflow engine, each paired with a factory that builds it for one block
 * type. Blocks fetch their ports once in the constructor and then respond to engine callbacks:
 * RunInternal when scheduled, OnPropertyChanged when a setting changes, OnDestroy when removed.
 * The astronomic block evaluates a window of three days of event times. From that it reports
 * whether the current minute matches and publishes a text for the next occurrence. The other
 * blocks negate a boolean, detect value changes, branch on a condition, forward a trigger, count
 * down two delays, or smooth input through MovingAverageCalculator.
 */
using System;
using System.Collections.Generic;
using Torverex.Base.Utils;
using Torverex.Contracts.Internal.Astronomy;
using Torverex.OldRenderEngine.Engine.Core;
using log4net;
using SympholightCore.AppConfiguration;
using SympholightCore.ShowManagement.Persistence;
using SympholightCore.Workflow.Blocks.Misc.Engine;
using SympholightCore.Workflow.Blocks.Misc.Model;
using SympholightCore.Workflow.Engine;
using SympholightCore.Workflow.Model;

namespace A
{
	internal abstract partial class AstronomicRuntimeBlock : RuntimeBlock
	{
		/// <summary>
		/// Three calculators cover the day before, the day of and the day after the current date,
		/// so an event that timeOffset shifts across midnight can still be found. UpdateSchedule
		/// re-dates all three on every call.
		/// </summary>
		private readonly SunriseCalculator yesterdayCalculator;

		private readonly SunriseCalculator todayCalculator;

		private readonly SunriseCalculator tomorrowCalculator;

		private readonly DateTimeProvider dateTimeProvider;

		private AstronomicEvent astronomicEvent;

		private Twilight twilight;

		private double timeOffset;

		/// <summary>
		/// Its sign chooses the offset text in UpdateSchedule: positive and negative values use
		/// different formats, and zero yields an empty string.
		/// </summary>
		private long displayedOffset;

		/// <summary>
		/// Set by OnDestroy; once true, property changes no longer recompute the schedule.
		/// </summary>
		private bool destroyed;

		protected AstronomicRuntimeBlock(RuntimeWorkflowModel workflowModel, INotifyInitialized initializedNotifier, IBlockType blockType, Guid instanceId, object context, WorkflowScheduleModes scheduleModes, Guid id, DateTimeProvider dateTimeProvider)
			: base(workflowModel, initializedNotifier, blockType, instanceId, context, scheduleModes, id, null)
		{
			// Fixed location the three calculators are built with, before ecp and any property
			// handling run.
			Location location = new Location(0.514883333333333, 0.17465, 51u, 28u, LatitudeSign.North, 8u, 42u, LongitudeSign.West, 0.787, 0.712, 6.28);
			DateTime now = dateTimeProvider.Now;
			// Each calculator takes its own reading of Now. A reading that drifts across midnight
			// does no lasting harm, because UpdateSchedule re-dates all three from a single
			// reading.
			yesterdayCalculator = new SunriseCalculator(location, now.AddDays(-1.0).Date, 0.0, dateTimeProvider);
			now = dateTimeProvider.Now;
			todayCalculator = new SunriseCalculator(location, now.Date, 0.0, dateTimeProvider);
			now = dateTimeProvider.Now;
			tomorrowCalculator = new SunriseCalculator(location, now.AddDays(1.0).Date, 0.0, dateTimeProvider);
			this.dateTimeProvider = dateTimeProvider;
			// The same ecp-then-UpdateSchedule sequence repeats in OnPropertyChanged, so
			// construction and later changes follow one path.
			ecp();
			UpdateSchedule();
		}

		protected override void OnPropertyChanged(RuntimeBlockProperty property)
		{
			if (destroyed)
			{
				return;
			}
			// Only the event, twilight, offset, location and time-zone descriptors lead to a
			// recompute; any other property change returns here.
			if (property.Descriptor != AstronomicBlock.PropertyAstronomicEvent && property.Descriptor != AstronomicBlock.PropertyLatestStartOffset && property.Descriptor != AstronomicBlock.PropertyLocationLatitudeDegrees && property.Descriptor != AstronomicBlock.PropertyLocationLatitudeMinutes && property.Descriptor != AstronomicBlock.PropertyLocationLatitudeSign && property.Descriptor != AstronomicBlock.PropertyLocationLongitudeDegrees && property.Descriptor != AstronomicBlock.PropertyLocationLongitudeMinutes && property.Descriptor != AstronomicBlock.PropertyLocationLongitudeSign && property.Descriptor != AstronomicBlock.PropertyTimeOffset && property.Descriptor != AstronomicBlock.PropertyTimeZoneStandardName && property.Descriptor != AstronomicBlock.PropertyTimeZoneDisplayName && property.Descriptor != AstronomicBlock.PropertyTimeZoneDaylightName && property.Descriptor != AstronomicBlock.PropertyTwilight)
			{
				return;
			}
			ecp();
			UpdateSchedule();
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();
			destroyed = true;
		}

		/// <summary>
		/// Returns true when the current hour and minute equal an offset event time that lands on
		/// today, and sets BlockInformation to the next upcoming occurrence. Candidates are tried
		/// in the order yesterday, today, tomorrow. The first that qualifies fills text, and later
		/// ones can only set result.
		/// </summary>
		protected bool UpdateSchedule()
		{
			bool result = false;
			DateTime now = dateTimeProvider.Now;
			DateTime date = now.Date;
			yesterdayCalculator.Date = date.AddDays(-1.0);
			todayCalculator.Date = date;
			tomorrowCalculator.Date = date.AddDays(1.0);
			double? yesterdayTime = GetEventTime(yesterdayCalculator);
			double? todayTime = GetEventTime(todayCalculator);
			double? tomorrowTime = GetEventTime(tomorrowCalculator);
			string text = null;
			int yesterdayHour;
			int yesterdayMinute;
			bool yesterdayPreviousDay;
			bool yesterdayNextDay;
			string yesterdayOffsetText;
			// Yesterday's event is used only when DecodeTime sets its next-day flag, which is how
			// this code recognises a time that lands on today after adding timeOffset.
			if (yesterdayTime.HasValue && SunriseCalculator.DecodeTime(yesterdayTime.Value + timeOffset, out yesterdayHour, out yesterdayMinute, out yesterdayPreviousDay, out yesterdayNextDay))
			{
				if (yesterdayNextDay && now.Hour == yesterdayHour && now.Minute == yesterdayMinute)
				{
					result = true;
				}
				// Strictly later than now. At the matching minute itself, text comes from a later
				// candidate instead.
				if (yesterdayNextDay && (yesterdayHour > now.Hour || (yesterdayHour == now.Hour && yesterdayMinute > now.Minute)))
				{
					// displayedOffset 0 gives an empty string; positive and negative values each
					// use their own format with the value as argument.
					yesterdayOffsetText = ((displayedOffset <= 0) ? ((displayedOffset < 0) ? string.Format(EHC.H(110160), displayedOffset) : string.Empty) : string.Format(EHC.H(110175), displayedOffset));
					text = string.Format(EHC.H(110192), astronomicEvent, yesterdayOffsetText, yesterdayHour, yesterdayMinute);
				}
			}
			int todayHour;
			int todayMinute;
			bool todayPreviousDay;
			bool todayNextDay;
			string todayOffsetText;
			if (todayTime.HasValue && SunriseCalculator.DecodeTime(todayTime.Value + timeOffset, out todayHour, out todayMinute, out todayPreviousDay, out todayNextDay))
			{
				// A today event matches now only if DecodeTime sets neither flag, so the offset
				// did not move it onto another day.
				if (!todayPreviousDay && !todayNextDay && now.Hour == todayHour && now.Minute == todayMinute)
				{
					result = true;
				}
				// A today event moved to the next day always counts as upcoming; otherwise it must
				// be later than the current minute. The text == null check keeps a yesterday
				// result in front.
				if (text == null && !todayPreviousDay && (todayNextDay || todayHour > now.Hour || (todayHour == now.Hour && todayMinute > now.Minute)))
				{
					todayOffsetText = ((displayedOffset <= 0) ? ((displayedOffset < 0) ? string.Format(EHC.H(110160), displayedOffset) : string.Empty) : string.Format(EHC.H(110175), displayedOffset));
					// The next-day case uses a different format from a same-day time.
					text = ((!todayNextDay) ? string.Format(EHC.H(110192), astronomicEvent, todayOffsetText, todayHour, todayMinute) : string.Format(EHC.H(110245), astronomicEvent, todayOffsetText, todayHour, todayMinute));
				}
			}
			int tomorrowHour;
			int tomorrowMinute;
			bool tomorrowPreviousDay;
			bool tomorrowNextDay;
			if (tomorrowTime.HasValue && SunriseCalculator.DecodeTime(tomorrowTime.Value + timeOffset, out tomorrowHour, out tomorrowMinute, out tomorrowPreviousDay, out tomorrowNextDay))
			{
				// Tomorrow's event can match now only when DecodeTime sets its previous-day flag.
				if (tomorrowPreviousDay && now.Hour == tomorrowHour && now.Minute == tomorrowMinute)
				{
					result = true;
				}
				// A tomorrow time without the previous-day flag is always upcoming; with the flag
				// it must still be later than now.
				if (text == null && (!tomorrowPreviousDay || tomorrowHour > now.Hour || (tomorrowHour == now.Hour && tomorrowMinute > now.Minute)))
				{
					string tomorrowOffsetText = ((displayedOffset <= 0) ? ((displayedOffset < 0) ? string.Format(EHC.H(110160), displayedOffset) : string.Empty) : string.Format(EHC.H(110175), displayedOffset));
					// With the previous-day flag set, the text uses the same format as a same-day
					// today result. Otherwise the next-day flag selects between the format of
					// today's next-day case and a further one.
					text = ((!tomorrowPreviousDay) ? ((!tomorrowNextDay) ? string.Format(EHC.H(110245), astronomicEvent, tomorrowOffsetText, tomorrowHour, tomorrowMinute) : string.Format(EHC.H(110304), astronomicEvent, tomorrowOffsetText, tomorrowHour, tomorrowMinute)) : string.Format(EHC.H(110192), astronomicEvent, tomorrowOffsetText, tomorrowHour, tomorrowMinute));
				}
			}
			// When no candidate qualifies, for example when GetEventTime returns null for all
			// three days, the text falls back to a format that names only the event.
			BlockInformation = text ?? string.Format(EHC.H(110365), astronomicEvent);
			return result;
		}

		/// <summary>
		/// Maps the configured event and twilight kind to a value from the calculator. It returns
		/// null when the calculator reports no limit for that day, or when twilight holds none of
		/// the three handled values; UpdateSchedule then skips that day. Noon is returned without
		/// any limit check.
		/// </summary>
		private double? GetEventTime(SunriseCalculator calculator)
		{
			switch (astronomicEvent)
			{
			case AstronomicEvent.Noon:
				return calculator.NoonTime;
			case AstronomicEvent.Dawn:
				// Dawn takes the begin value of the chosen twilight kind, and Dusk below takes the
				// end value; both are gated by the same Has...Limit flag.
				switch (twilight)
				{
				case Twilight.Nautical:
					if (calculator.HasNauticalTwilightLimit)
					{
						return calculator.NauticalTwilightBegin;
					}
					break;
				case Twilight.Civil:
					if (calculator.HasCivilTwilightLimit)
					{
						return calculator.CivilTwilightBegin;
					}
					break;
				case Twilight.Astronomical:
					if (calculator.HasAstronomicalTwilightLimit)
					{
						return calculator.AstronomicalTwilightBegin;
					}
					break;
				}
				break;
			case AstronomicEvent.Dusk:
				switch (twilight)
				{
				case Twilight.Nautical:
					if (calculator.HasNauticalTwilightLimit)
					{
						return calculator.NauticalTwilightEnd;
					}
					break;
				case Twilight.Civil:
					if (calculator.HasCivilTwilightLimit)
					{
						return calculator.CivilTwilightEnd;
					}
					break;
				case Twilight.Astronomical:
					if (calculator.HasAstronomicalTwilightLimit)
					{
						return calculator.AstronomicalTwilightEnd;
					}
					break;
				}
				break;
			case AstronomicEvent.Sunrise:
				if (calculator.HasSunLimit)
				{
					return calculator.Sunrise;
				}
				break;
			case AstronomicEvent.Sunset:
				if (calculator.HasSunLimit)
				{
					return calculator.Sunset;
				}
				break;
			}
			return null;
		}
	}
	/// <summary>
	/// Holds a boolean data input and two event outputs; FireBranch triggers exactly one of the two
	/// outputs.
	/// </summary>
	internal sealed class ConditionRuntimeBlock : RuntimeBlock
	{
		private readonly RuntimeDataPort<bool> conditionPort;

		private readonly RuntimeEventOutPort truePort;

		private readonly RuntimeEventOutPort falsePort;

		/// <summary>
		/// Stays null until the INE.acz property changes, and then holds the condition port's value
		/// from that moment.
		/// </summary>
		private bool? lastValue = null;

		public ConditionRuntimeBlock(RuntimeWorkflowModel workflowModel, INotifyInitialized initializedNotifier, Guid instanceId, object context, WorkflowScheduleModes scheduleModes, Guid id)
			: base(workflowModel, initializedNotifier, INE.H, instanceId, context, scheduleModes, id, null)
		{
			conditionPort = GetPort<bool, bool>(INE.acx);
			truePort = (RuntimeEventOutPort)(object)GetPort(INE.acy);
			falsePort = (RuntimeEventOutPort)(object)GetPort(INE.E);
		}

		protected override void OnPropertyChanged(RuntimeBlockProperty property)
		{
			// Base handling runs first, and only then is the port value snapshotted.
			base.OnPropertyChanged(property);
			if (property.Descriptor == INE.acz)
			{
				lastValue = conditionPort.CurrentValue;
			}
		}

		private void FireBranch(bool condition)
		{
			if (condition)
			{
				truePort.Trigger();
			}
			else
			{
				falsePort.Trigger();
			}
		}
	}
	/// <summary>
	/// Single shared instance created through a private constructor. INE.H is the type key, the
	/// same key the block passes to its base.
	/// </summary>
	internal sealed class ConditionRuntimeBlockFactory : RuntimeBlockFactory
	{
		public static ConditionRuntimeBlockFactory Instance = new ConditionRuntimeBlockFactory();

		private ConditionRuntimeBlockFactory()
			: base(INE.H)
		{
		}

		internal override RuntimeBlock CreateRuntimeBlock(RuntimeWorkflowModel workflowModel, INotifyInitialized initializedNotifier, Guid instanceId, object context, WorkflowScheduleModes scheduleModes, Guid id)
		{
			return new ConditionRuntimeBlock(workflowModel, initializedNotifier, instanceId, context, scheduleModes, id);
		}
	}
	/// <summary>
	/// Keeps the last windowSize inputs in arrival order and averages them on request. While a
	/// default value is set, the default is reported until the window is full.
	/// </summary>
	internal class MovingAverageCalculator : IMovingAverageCalculator
	{
		private readonly long windowSize;

		private double? defaultValue;

		private readonly LinkedList<double> values = new LinkedList<double>();

		public MovingAverageCalculator(long windowSize, double? defaultValue = null)
		{
			this.defaultValue = defaultValue;
			this.windowSize = windowSize;
		}

		/// <summary>
		/// Example with windowSize 3 and default 5.0: after inputs 1 and 2 it returns 5.0. After 3
		/// it returns 2.0. After 4, the 1 is dropped and it returns 3.0.
		/// </summary>
		public double GetMovingAverage()
		{
			if (!defaultValue.HasValue)
			{
				// With no default, a partial window is averaged as it stands. An empty list yields
				// 0.0 / 0, which is NaN in double arithmetic.
				return CalculateAverage();
			}
			if (values.Count >= windowSize)
			{
				return CalculateAverage();
			}
			return defaultValue.Value;
		}

		public void AddInputValue(double inputValue)
		{
			// When the window is full, the oldest value is dropped before the new one is appended,
			// so the count stays at windowSize. The Count > 0 test admits the first value even
			// when windowSize is 0 or less, and after that each input replaces the single stored
			// value.
			if (values.Count > 0 && values.Count >= windowSize)
			{
				values.RemoveFirst();
				values.AddLast(inputValue);
			}
			else
			{
				values.AddLast(inputValue);
			}
		}

		/// <summary>
		/// Changing the default keeps the stored values; passing null switches GetMovingAverage to
		/// partial-window averaging.
		/// </summary>
		public void SetDefaultValue(double? defaultValue)
		{
			this.defaultValue = defaultValue;
		}

		private double CalculateAverage()
		{
			double sum = 0.0;
			foreach (double item in values)
			{
				sum += item;
			}
			return sum / (double)values.Count;
		}
	}
	/// <summary>
	/// Fires changedPort on a run whose input value differs from the value read on the previous
	/// run.
	/// </summary>
	internal sealed class ChangeDetectionRuntimeBlock : RuntimeBlock
	{
		private readonly RuntimeEventOutPort changedPort;

		private readonly RuntimeDataPort inputPort;

		/// <summary>
		/// Null means no value has been read yet or the input was disconnected, so the next value
		/// read counts as a change.
		/// </summary>
		private object previousValue;

		public ChangeDetectionRuntimeBlock(RuntimeWorkflowModel workflowModel, INotifyInitialized initializedNotifier, Guid instanceId, object context, WorkflowScheduleModes scheduleModes, Guid id)
			: base(workflowModel, initializedNotifier, DNE.H, instanceId, context, scheduleModes, id, null)
		{
			inputPort = GetPort<object, object>(DNE.aej);
			changedPort = (RuntimeEventOutPort)(object)GetPort(DNE.aek);
		}

		protected override void OnPortDisconnected(RuntimePort ownPort, RuntimePort targetPort)
		{
			if (ownPort.PortDescriptor == DNE.aej)
			{
				previousValue = null;
			}
		}

		protected override bool RunInternal(object initiator, object initiatorDescriptor, RuntimePort remoteInitiator, out List<RuntimeBlock> waitingForBlocks, ref bool blockRequestedReschedule)
		{
			waitingForBlocks = null;
			// Dispatches on the runtime type of the current value. For any other type or null,
			// previousValue is left unchanged, nothing fires and waitingForBlocks stays null.
			if (inputPort.CurrentValue is bool)
			{
				CheckForChange<bool>(out waitingForBlocks);
			}
			else if (inputPort.CurrentValue is double)
			{
				CheckForChange<double>(out waitingForBlocks);
			}
			else if (inputPort.CurrentValue is long)
			{
				CheckForChange<long>(out waitingForBlocks);
			}
			else if (inputPort.CurrentValue is string)
			{
				CheckForChange<string>(out waitingForBlocks);
			}
			return true;
		}

		private void CheckForChange<T>(out List<RuntimeBlock> waitingForBlocks) where T : IComparable<T>
		{
			// The old value is saved before previousValue is overwritten, so the comparison uses
			// the value from the previous run.
			object value = previousValue;
			object currentValue;
			inputPort.GetValue(inputPort, out currentValue, out waitingForBlocks);
			previousValue = currentValue;
			// If either value is null the change fires. For example, previous 3 and current 3
			// return early, while previous 3 and current 4 trigger.
			if (value != null && currentValue != null)
			{
				T current = (T)currentValue;
				if (current.CompareTo((T)value) == 0)
				{
					return;
				}
			}
			changedPort.Trigger();
		}
	}
	internal sealed class ChangeDetectionRuntimeBlockFactory : RuntimeBlockFactory
	{
		public static ChangeDetectionRuntimeBlockFactory Instance = new ChangeDetectionRuntimeBlockFactory();

		private ChangeDetectionRuntimeBlockFactory()
			: base(DNE.H)
		{
		}

		internal override RuntimeBlock CreateRuntimeBlock(RuntimeWorkflowModel workflowModel, INotifyInitialized initializedNotifier, Guid instanceId, object context, WorkflowScheduleModes scheduleModes, Guid id)
		{
			return new ChangeDetectionRuntimeBlock(workflowModel, initializedNotifier, instanceId, context, scheduleModes, id);
		}
	}
	internal partial class ShowStartRuntimeBlock : TLE
	{
		private readonly ShowFileManager showFileManager;

		private readonly EngineCore engineCore;

		/// <summary>
		/// Delays and countdowns are counted in timer passes at least one second apart; a countdown
		/// advances only while its running flag is set.
		/// </summary>
		private long firstDelay;

		private long secondDelay;

		private long firstCountdown;

		private long secondCountdown;

		private bool firstCountdownRunning;

		private bool secondCountdownRunning;

		/// <summary>
		/// HighResolutionCounter reading, in microseconds, at the last counted second; it starts at
		/// 0.
		/// </summary>
		private long lastTick;

		private readonly ILog log;

		/// <summary>
		/// Detaches EA from engineCore.Started and showFileManager.FinishLoad, so those objects no
		/// longer hold or call this block after it is destroyed.
		/// </summary>
		protected override void OnDestroy()
		{
			base.OnDestroy();
			engineCore.Started -= EA;
			showFileManager.FinishLoad -= EA;
		}

		protected override void OnPropertyChanged(RuntimeBlockProperty property)
		{
			// A changed delay keeps the time already elapsed. With delay 10 and countdown 7, so 3
			// elapsed, a new delay of 20 gives countdown 17. A new delay of 2 gives -1, which
			// fires on the next counted second.
			if (property.Descriptor == LNE.aer)
			{
				long elapsed = firstDelay - firstCountdown;
				firstDelay = (long)property.GetValue();
				firstCountdown = firstDelay - elapsed;
			}
			if (property.Descriptor == LNE.I)
			{
				long elapsed2 = secondDelay - secondCountdown;
				secondDelay = (long)property.GetValue();
				secondCountdown = secondDelay - elapsed2;
			}
		}

		protected override void OnTimerElapsed(long eventTimeInMicros)
		{
			long microsValue = HighResolutionCounter.MicrosValue;
			// The timer may fire more often than this. Only passes at least 1,000,000 microseconds
			// after lastTick count, so each countdown drops by at most one per second.
			if (microsValue >= lastTick + 1000000L)
			{
				lastTick = microsValue;
				if (firstCountdownRunning)
				{
					firstCountdown--;
					if (firstCountdown <= 0)
					{
						// On reaching zero the output fires once, the countdown stops, and it
						// resets to the full delay ready for its next start.
						FireFirstOutput();
						firstCountdownRunning = false;
						firstCountdown = firstDelay;
					}
				}
				if (secondCountdownRunning)
				{
					secondCountdown--;
					if (secondCountdown <= 0)
					{
						FireSecondOutput();
						secondCountdownRunning = false;
						secondCountdown = secondDelay;
					}
				}
			}
		}

		private void FireFirstOutput()
		{
			// Fires only when the output port has at least one connection; otherwise the countdown
			// still ends and resets.
			if (GetPort(LNE.aeo).Connections.Count > 0)
			{
				EA(LNE.aeo);
			}
		}

		private void FireSecondOutput()
		{
			if (GetPort(LNE.E).Connections.Count > 0)
			{
				EA(LNE.E);
			}
		}
	}
	internal sealed class ShowStartRuntimeBlockFactory : RuntimeBlockFactory
	{
		/// <summary>
		/// Not a singleton: it holds the ShowFileManager and EngineCore it was given and hands the
		/// same pair to every block it creates.
		/// </summary>
		private readonly ShowFileManager showFileManager;

		private readonly EngineCore engineCore;

		public ShowStartRuntimeBlockFactory(ShowFileManager showFileManager, EngineCore engineCore)
			: base(LNE.H)
		{
			this.showFileManager = showFileManager;
			this.engineCore = engineCore;
		}

		internal override RuntimeBlock CreateRuntimeBlock(RuntimeWorkflowModel workflowModel, INotifyInitialized initializedNotifier, Guid instanceId, object context, WorkflowScheduleModes scheduleModes, Guid id)
		{
			return new ShowStartRuntimeBlock(workflowModel, initializedNotifier, instanceId, context, showFileManager, engineCore, scheduleModes, id);
		}
	}
	internal sealed class TriggerForwardRuntimeBlock : RuntimeBlock
	{
		public TriggerForwardRuntimeBlock(RuntimeWorkflowModel workflowModel, INotifyInitialized initializedNotifier, IBlockType blockType, Guid instanceId, object context, WorkflowScheduleModes scheduleModes, Guid id, string name = null)
			: base(workflowModel, initializedNotifier, blockType, instanceId, context, scheduleModes, id, name)
		{
		}

		protected override bool RunInternal(object initiator, object initiatorDescriptor, RuntimePort remoteInitiator, out List<RuntimeBlock> waitingForBlocks, ref bool blockRequestedReschedule)
		{
			// An empty list rather than null is returned to the engine on every run.
			waitingForBlocks = new List<RuntimeBlock>();
			// Forwards only for an initialized, enabled block whose run was started by the SNE.aez
			// descriptor, compared by reference. The as cast with ?. skips the trigger if that
			// port is absent or is not an event output.
			if (Initialized && Enabled && initiatorDescriptor == (object)SNE.aez)
			{
				(GetPort(SNE.aey) as RuntimeEventOutPort)?.Trigger();
			}
			return true;
		}
	}
	internal sealed class TriggerForwardRuntimeBlockFactory : RuntimeBlockFactory
	{
		/// <summary>
		/// Besides the shared Instance, the public constructor lets callers create further
		/// factories.
		/// </summary>
		public static TriggerForwardRuntimeBlockFactory Instance = new TriggerForwardRuntimeBlockFactory();

		public TriggerForwardRuntimeBlockFactory()
			: base(SNE.H)
		{
		}

		internal override RuntimeBlock CreateRuntimeBlock(RuntimeWorkflowModel workflowModel, INotifyInitialized initializedNotifier, Guid instanceId, object context, WorkflowScheduleModes scheduleModes, Guid id)
		{
			return new TriggerForwardRuntimeBlock(workflowModel, initializedNotifier, SNE.H, instanceId, context, scheduleModes, id, null);
		}
	}
	internal sealed class NotRuntimeBlock : RuntimeBlock
	{
		private readonly RuntimeDataPort<bool> outputPort;

		private readonly RuntimeDataPort<bool> inputPort;

		public NotRuntimeBlock(RuntimeWorkflowModel workflowModel, INotifyInitialized initializedNotifier, Guid instanceId, object context, WorkflowScheduleModes scheduleModes, Guid id)
			: base(workflowModel, initializedNotifier, AHB.H, instanceId, context, scheduleModes, id, null)
		{
			inputPort = GetPort<bool, bool>(AHB.afc);
			outputPort = GetPort<bool, bool>(AHB.E);
		}

		protected override bool RunInternal(object initiator, object initiatorDescriptor, RuntimePort remoteInitiator, out List<RuntimeBlock> waitingForBlocks, ref bool blockRequestedReschedule)
		{
			inputPort.GetValue(inputPort, out var value, out waitingForBlocks);
			// A non-null waitingForBlocks means the input could not be read yet. The output keeps
			// its previous value and the list goes back to the engine.
			if (waitingForBlocks == null)
			{
				outputPort.SetValueFromOwner(this, !value);
			}
			return true;
		}

		protected override void OnPropertyChanged(RuntimeBlockProperty property)
		{
			// Any property change schedules the block again, so the output is recomputed on the
			// next run.
			Owner.ScheduleBlock(this);
		}
	}
	internal sealed class NotRuntimeBlockFactory : RuntimeBlockFactory
	{
		public static NotRuntimeBlockFactory Instance = new NotRuntimeBlockFactory();

		private NotRuntimeBlockFactory()
			: base(AHB.H)
		{
		}

		internal override RuntimeBlock CreateRuntimeBlock(RuntimeWorkflowModel workflowModel, INotifyInitialized initializedNotifier, Guid instanceId, object context, WorkflowScheduleModes scheduleModes, Guid id)
		{
			return new NotRuntimeBlock(workflowModel, initializedNotifier, instanceId, context, scheduleModes, id);
		}
	}
	internal sealed partial class MovingAverageRuntimeBlock : TLE
	{
		/// <summary>
		/// RunInternal dereferences calculator without a check, so it must be assigned before the
		/// first run. EA() is called after a port connects and when any of four property
		/// descriptors is created or changed.
		/// </summary>
		private IMovingAverageCalculator calculator;

		public MovingAverageRuntimeBlock(RuntimeWorkflowModel workflowModel, INotifyInitialized initializedNotifier, IBlockType blockType, Guid instanceId, object context, WorkflowScheduleModes scheduleModes, Guid id)
			: base(workflowModel, initializedNotifier, blockType, instanceId, context, scheduleModes, id)
		{
		}

		/// <summary>
		/// Each run pushes exactly one input value and then publishes the average, so the window
		/// advances once per run rather than per unit of time.
		/// </summary>
		protected override bool RunInternal(object initiator, object initiatorDescriptor, RuntimePort remoteInitiator, out List<RuntimeBlock> waitingForBlocks, ref bool blockRequestedReschedule)
		{
			waitingForBlocks = new List<RuntimeBlock>();
			calculator.AddInputValue(this.EA<double, double>(IHB.afi));
			double movingAverage = calculator.GetMovingAverage();
			this.EA<double, double>(IHB.E, movingAverage);
			return true;
		}

		protected override void OnPortConnected(WorkflowConnection<RuntimePort> connection)
		{
			base.OnPortConnected(connection);
			EA();
		}

		protected override void OnPropertyCreated(RuntimeBlockProperty property)
		{
			base.OnPropertyCreated(property);
			if (property.Descriptor == IHB.afl || property.Descriptor == IHB.afn || property.Descriptor == IHB.afj || property.Descriptor == IHB.afm)
			{
				EA();
			}
		}

		protected override void OnPropertyChanged(RuntimeBlockProperty property)
		{
			base.OnPropertyChanged(property);
			if (property.Descriptor == IHB.afl || property.Descriptor == IHB.afn || property.Descriptor == IHB.afj || property.Descriptor == IHB.afm)
			{
				EA();
			}
		}
	}
	internal sealed class MovingAverageRuntimeBlockFactory : RuntimeBlockFactory
	{
		public static MovingAverageRuntimeBlockFactory Instance = new MovingAverageRuntimeBlockFactory();

		private MovingAverageRuntimeBlockFactory()
			: base(IHB.H)
		{
		}

		internal override RuntimeBlock CreateRuntimeBlock(RuntimeWorkflowModel workflowModel, INotifyInitialized initializedNotifier, Guid instanceId, object context, WorkflowScheduleModes scheduleModes, Guid id)
		{
			// Passes the factory's ManufacturedType as the block type rather than naming IHB.H
			// directly, unlike the other factories here.
			return new MovingAverageRuntimeBlock(workflowModel, initializedNotifier, ManufacturedType, instanceId, context, scheduleModes, id);
		}
	}
}
