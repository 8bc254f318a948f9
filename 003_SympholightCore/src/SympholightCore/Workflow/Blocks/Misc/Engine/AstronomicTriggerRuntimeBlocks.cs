/*
 * Works out, for a configured astronomic event, when it next happens and whether it falls on the
 * current minute, and shares that logic with the derived astronomic blocks. The factory passes its
 * DateTimeProvider to each block it creates. The base block keeps calculators for yesterday, today
 * and tomorrow. After initialization and after each relevant property change, it re-dates them
 * from the provider's current time and reads the event time from each. It picks the first time
 * still ahead for the block information text and NextEventTime, and returns whether any time falls
 * on the present minute. Derived blocks call EvaluateAstronomicEvents and override
 * OnNextEventTimeChanged.
 */
using Torverex.Base.Logging;
using Torverex.Base.Utils;
using Torverex.Contracts.Internal.Astronomy;
using SympholightCore.AppConfiguration;
using SympholightCore.AppConfiguration.Locations;
using SympholightCore.Properties;
using SympholightCore.Workflow.Blocks.Misc.Model;
using SympholightCore.Workflow.Engine;
using SympholightCore.Workflow.Model;
using System;

namespace SympholightCore.Workflow.Blocks.Misc.Engine
{
   internal sealed class AstronomicConditionBlockFactory : RuntimeBlockFactory
   {
      /// <summary>
      /// Handed to every block this factory creates, so they all read the same clock.
      /// </summary>
      private readonly DateTimeProvider dateTimeProvider;

      public AstronomicConditionBlockFactory(DateTimeProvider dateTimeProvider) : base(AstronomicConditionBlock.Type)
      {
         this.dateTimeProvider = dateTimeProvider;
      }

      internal override RuntimeBlock CreateRuntimeBlock(RuntimeWorkflowModel model, INotifyInitialized notifyInitialized, Guid clientId, object uiNode, WorkflowScheduleModes scheduleMode, Guid id)
      {
         return new A.AstronomicConditionRuntimeBlock(model, notifyInitialized, clientId, uiNode, this.dateTimeProvider, scheduleMode, id);
      }
   }

   internal abstract partial class AstronomicRuntimeBlock : RuntimeBlock
   {
      /// <summary>
      /// Calculators for the day before, the day itself and the day after; an event shifted by the
      /// offset can fall into a neighbouring day, so all three are read on each evaluation.
      /// </summary>
      private readonly SunriseCalculator previous;
      private readonly SunriseCalculator current;
      private readonly SunriseCalculator next;
      private readonly DateTimeProvider dateTimeProvider;

      private AstronomicEvent astronomicEvent;
      private Twilight twilight;
      private double blockOffset;
      private long timeOffset;
      /// <summary>
      /// Set on destroy so that later property changes no longer cause evaluation.
      /// </summary>
      private bool isDestroyed;
      /// <summary>
      /// Stays false until OnInitialized has run; EvaluateAstronomicEvents returns false before
      /// that.
      /// </summary>
      private bool isInitialized;
      /// <summary>
      /// Last value passed to OnNextEventTimeChanged; DateTime.MinValue means none yet, so the
      /// first real assignment always notifies.
      /// </summary>
      private DateTime nextEventTime = DateTime.MinValue;

      private DateTime NextEventTime
      {
         get { return this.next.Date; }
         // The setter notifies derived blocks only on an actual change, so evaluating every second
         // does not repeat the same notification.
         set
         {
            if (this.nextEventTime == value)
            {
               return;
            }
            
            this.nextEventTime = value;
            this.OnNextEventTimeChanged(this.nextEventTime);
         }
      }

      protected AstronomicRuntimeBlock(RuntimeWorkflowModel owner, INotifyInitialized notifyInitialized, IBlockType blockType, Guid clientId, object uiNode, WorkflowScheduleModes scheduleMode, Guid id, DateTimeProvider dateTimeProvider)
         : base(owner, notifyInitialized, blockType, clientId, uiNode, scheduleMode, id)
      {
         // The calculators start with a fixed location built from constant coordinates and the
         // local time zone's names, and with an offset of 0.0.
         Location location = new Location(string.Empty,
                                          string.Empty,
                                          51u, 28u, LatitudeSign.North, 8u, 42u, LongitudeSign.East, TimeZoneInfo.Local.StandardName, TimeZoneInfo.Local.DisplayName, TimeZoneInfo.Local.DaylightName);

         this.previous = new SunriseCalculator(location, dateTimeProvider.Now.AddDays(-1).Date, 0.0, dateTimeProvider);
         this.current  = new SunriseCalculator(location, dateTimeProvider.Now.Date, 0.0, dateTimeProvider);
         this.next     = new SunriseCalculator(location, dateTimeProvider.Now.AddDays(1).Date, 0.0, dateTimeProvider);

         this.dateTimeProvider   = dateTimeProvider;
         this.isInitialized = false;
      }

      protected override void OnInitialized()
      {
         // Order matters: EvaluateAstronomicEvents returns early until isInitialized is true, so
         // the flag must be set before the first evaluation.
         this.RetrieveDataFromProperties();
         this.isInitialized = true;

         this.EvaluateAstronomicEvents();
      }

      protected override void OnPropertyChanged(RuntimeBlockProperty property)
      {
         // Property changes that arrive after OnDestroy are ignored.
         if (this.isDestroyed)
         {
            return;
         }

         // Only the event, twilight, offset, location and time-zone properties cause a reload and
         // re-evaluation; other properties are ignored here.
         if (property.Descriptor == AstronomicBlock.PropertyAstronomicEvent ||
             property.Descriptor == AstronomicBlock.PropertyLatestStartOffset ||
             property.Descriptor == AstronomicBlock.PropertyLocationLatitudeDegrees ||
             property.Descriptor == AstronomicBlock.PropertyLocationLatitudeMinutes ||
             property.Descriptor == AstronomicBlock.PropertyLocationLatitudeSign ||
             property.Descriptor == AstronomicBlock.PropertyLocationLongitudeDegrees ||
             property.Descriptor == AstronomicBlock.PropertyLocationLongitudeMinutes ||
             property.Descriptor == AstronomicBlock.PropertyLocationLongitudeSign ||
             property.Descriptor == AstronomicBlock.PropertyTimeOffset ||
             property.Descriptor == AstronomicBlock.PropertyTimeZoneStandardName ||
             property.Descriptor == AstronomicBlock.PropertyTimeZoneDisplayName ||
             property.Descriptor == AstronomicBlock.PropertyTimeZoneDaylightName ||
             property.Descriptor == AstronomicBlock.PropertyTwilight)
         {
            this.RetrieveDataFromProperties();
            this.EvaluateAstronomicEvents();
         }
      }

      protected override void OnDestroy()
      {
         base.OnDestroy();
         this.isDestroyed = true;
      }

      /// <summary>
      /// Returns true when the event, after blockOffset, falls on today's current hour and minute,
      /// and also sets BlockInformation and possibly NextEventTime. The code treats isDayBegin from
      /// DecodeTime as a time that lands on the following day and isNight as one that lands on the
      /// preceding day, as the day offsets it passes to MergeTime show. So each calculator ticks
      /// only for the case that lands on today.
      /// </summary>
      protected bool EvaluateAstronomicEvents()
      {
         if (!this.isInitialized)
         {
            return false;
         }

         bool makeTick = false;

         var now = this.dateTimeProvider.Now;

         // All three dates are reset from now on every call, so a block running across midnight
         // moves its three-day window forward.
         DateTime today = now.Date.Date;
         this.previous.Date = today.AddDays(-1);
         this.current.Date  = today;
         this.next.Date     = today.AddDays(1);

         // A value is null when the calculator reports no such event for that day.
         double? timePrevious = this.GetAstronomicEventTime(this.previous);
         double? timeCurrent  = this.GetAstronomicEventTime(this.current);
         double? timeNext     = this.GetAstronomicEventTime(this.next);

         string blockInfo = null;

         int hour;
         int minutes;
         bool isNight;
         bool isDayBegin;
         string timeSpanInfo;

         // Yesterday's event matters only when the offset pushes it into today (isDayBegin); it is
         // checked first, so it wins the block information whenever it is still ahead.
         if (timePrevious.HasValue &&
             SunriseCalculator.DecodeTime(timePrevious.Value + this.blockOffset, out hour, out minutes, out isNight, out isDayBegin))
         {
            if (isDayBegin && now.Hour == hour && now.Minute == minutes)
            {
               makeTick = true;
            }

            // Example: now 05:00, and yesterday's event plus offset decodes to 05:30 with
            // isDayBegin, so it is still ahead today and becomes the next event.
            if (isDayBegin && (hour > now.Hour || (hour == now.Hour && minutes > now.Minute)))
            {
               // The offset text is chosen by the sign of timeOffset: the plus text for positive,
               // the minus text for negative, and none for zero.
               timeSpanInfo = (this.timeOffset > 0
                                  ? string.Format(ProvidentiaLumenResources.OffsetPlusInfo, this.timeOffset)
                                  : (this.timeOffset < 0
                                        ? string.Format(ProvidentiaLumenResources.OffsetMinusInfo, this.timeOffset)
                                        : string.Empty));
               blockInfo = string.Format(ProvidentiaLumenResources.NextEventInfoFormat, astronomicEvent, timeSpanInfo, hour, minutes);

               // Day offset 1 on yesterday's date lands on today. For example, yesterday 10
               // March plus 1 day, 05:30, gives 11 March 05:30.
               this.NextEventTime = this.MergeTime(this.previous.Date, 1, hour, minutes);
            }
         }

         // Today's event ticks only while it stays on today; a time pushed into tomorrow
         // (isDayBegin) is always ahead, and a time pulled into yesterday (isNight) is never
         // taken.
         if (timeCurrent.HasValue &&
             SunriseCalculator.DecodeTime(timeCurrent.Value + this.blockOffset, out hour, out minutes, out isNight, out isDayBegin))
         {
            if (!isNight && !isDayBegin && now.Hour == hour && now.Minute == minutes)
            {
               makeTick = true;
            }

            // A null blockInfo means no earlier candidate was chosen; the first candidate still
            // ahead wins, and later ones leave BlockInformation and NextEventTime alone.
            if (blockInfo == null && !isNight && (isDayBegin || hour > now.Hour || (hour == now.Hour && minutes > now.Minute)))
            {
               timeSpanInfo = (this.timeOffset > 0
                                  ? string.Format(ProvidentiaLumenResources.OffsetPlusInfo, this.timeOffset)
                                  : (this.timeOffset < 0
                                        ? string.Format(ProvidentiaLumenResources.OffsetMinusInfo, this.timeOffset)
                                        : string.Empty));
               blockInfo = (!isDayBegin
                               ? string.Format(ProvidentiaLumenResources.NextEventInfoFormat, astronomicEvent, timeSpanInfo, hour, minutes)
                               : string.Format(ProvidentiaLumenResources.NextEventMinAdditionalInfoFormat, astronomicEvent, timeSpanInfo, hour, minutes));

               this.NextEventTime = this.MergeTime(this.current.Date, isDayBegin ? 1 : 0, hour, minutes);
            }
         }

         // Tomorrow's event ticks only when the offset pulls it back into today (isNight).
         if (timeNext.HasValue &&
             SunriseCalculator.DecodeTime(timeNext.Value + this.blockOffset, out hour, out minutes, out isNight, out isDayBegin))
         {
            if (isNight && now.Hour == hour && now.Minute == minutes)
            {
               makeTick = true;
            }

            // A tomorrow time pulled into today is taken only if it is still ahead; any tomorrow
            // time that stays on tomorrow or later is ahead by definition.
            if (blockInfo == null && (!isNight || hour > now.Hour || (hour == now.Hour && minutes > now.Minute)))
            {
               timeSpanInfo = (this.timeOffset > 0
                                  ? string.Format(ProvidentiaLumenResources.OffsetPlusInfo, this.timeOffset)
                                  : (this.timeOffset < 0
                                        ? string.Format(ProvidentiaLumenResources.OffsetMinusInfo, this.timeOffset)
                                        : string.Empty));

               if (isNight)
               {
                  blockInfo = string.Format(ProvidentiaLumenResources.NextEventInfoFormat, astronomicEvent, timeSpanInfo, hour, minutes);
                  // next.Date minus one day is today; for example, 23:40 with isNight gives today
                  // 23:40.
                  this.NextEventTime = this.MergeTime(this.next.Date, -1, hour, minutes);
               }
               else
               {
                  if (isDayBegin)
                  {
                     blockInfo = string.Format(ProvidentiaLumenResources.NextEventMaxAdditionalInfoFormat, astronomicEvent, timeSpanInfo, hour, minutes);
                     // A time pushed past tomorrow lands on the day after tomorrow.
                     this.NextEventTime = this.MergeTime(this.next.Date, 1, hour, minutes);
                  }
                  else
                  {
                     // Example: now 10:00 and today's event was at 06:10, so the today check
                     // skipped it; tomorrow's 06:08 without flags arrives here, and NextEventTime
                     // becomes tomorrow 06:08.
                     blockInfo = string.Format(ProvidentiaLumenResources.NextEventMinAdditionalInfoFormat, astronomicEvent, timeSpanInfo, hour, minutes);
                     this.NextEventTime = this.MergeTime(this.next.Date, 0, hour, minutes);
                  }
               }
            }
         }

         // When no candidate is ahead, the block shows the no-next-event text and NextEventTime
         // keeps its earlier value.
         this.BlockInformation = blockInfo ?? string.Format(ProvidentiaLumenResources.NoNextEventInformationFormat, astronomicEvent);
         return makeTick;
      }

      /// <summary>
      /// Called only from the NextEventTime setter, and only on an actual change.
      /// </summary>
      protected virtual void OnNextEventTimeChanged(DateTime eventTime)
      {
      }

      /// <summary>
      /// Maps the configured event and twilight kind to the matching calculator value. It returns
      /// null when the matching Has…Limit flag is false, and for any event or twilight value not
      /// listed, so callers skip that day. Noon is returned without a flag check.
      /// </summary>
      private double? GetAstronomicEventTime(SunriseCalculator sunriseCalculator)
      {
         switch (this.astronomicEvent)
         {
            case AstronomicEvent.Noon:
               return sunriseCalculator.NoonTime;
            case AstronomicEvent.DayStart:
               switch (this.twilight)
               {
                  case Twilight.Nautical:
                     if (sunriseCalculator.HasNauticalTwilightLimit)
                     {
                        return sunriseCalculator.NauticalTwilightBegin;
                     }
                     break;
                  case Twilight.Civil:
                     if (sunriseCalculator.HasCivilTwilightLimit)
                     {
                        return sunriseCalculator.CivilTwilightBegin;
                     }
                     break;
                  case Twilight.Astronomical:
                     if (sunriseCalculator.HasAstronomicalTwilightLimit)
                     {
                        return sunriseCalculator.AstronomicalTwilightBegin;
                     }
                     break;
               }
               break;
            case AstronomicEvent.DayEnd:
               switch (this.twilight)
               {
                  case Twilight.Nautical:
                     if (sunriseCalculator.HasNauticalTwilightLimit)
                     {
                        return sunriseCalculator.NauticalTwilightEnd;
                     }
                     break;
                  case Twilight.Civil:
                     if (sunriseCalculator.HasCivilTwilightLimit)
                     {
                        return sunriseCalculator.CivilTwilightEnd;
                     }
                     break;
                  case Twilight.Astronomical:
                     if (sunriseCalculator.HasAstronomicalTwilightLimit)
                     {
                        return sunriseCalculator.AstronomicalTwilightEnd;
                     }
                     break;
               }
               break;
            case AstronomicEvent.Sunrise:
               if (sunriseCalculator.HasSunLimit)
               {
                  return sunriseCalculator.Sunrise;
               }
               break;
            case AstronomicEvent.Sunset:
               if (sunriseCalculator.HasSunLimit)
               {
                  return sunriseCalculator.Sunset;
               }
               break;
         }

         return null;
      }

      /// <summary>
      /// Adds whole days, hours and minutes to a midnight date; the day offset may be negative, as
      /// when tomorrow's date is pulled back into today.
      /// </summary>
      private DateTime MergeTime(DateTime date, int offset, int hour, int minute)
      {
         return date.Add(new TimeSpan(offset, hour, minute, 0));
      }
   }
}
