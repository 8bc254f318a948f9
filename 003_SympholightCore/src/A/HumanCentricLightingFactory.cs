/*
 * Drives lighting outputs from time-of-day curves. Each channel binding pairs an output data port
 * with a property holding time/value pairs, and UpdateOutput interpolates linearly between the
 * pairs around the current time, or around a preview time when requested. Dynamic channels are
 * keyed by an index parsed from port and property identifiers and are assembled as their ports and
 * properties are created. A live preview mode moves a position between 0 and 1 across a day on
 * each timer tick, looping or stopping at its end. The timer also throttles how often the
 * cycle-duration property is passed on.
 */
using Torverex.Base.Utils;
using Torverex.MelleVio;

using SympholightCore.Sympholight.Data;
using SympholightCore.Sympholight.PersonalSettings;
using SympholightCore.Workflow.Blocks.Misc.Model;
using SympholightCore.Workflow.Engine;
using SympholightCore.Workflow.Model.DataTypes;

using System;
using System.Collections.Generic;


namespace A
{
  internal sealed partial class HumanCentricLightingRuntimeBlock : RuntimeBlock
  {
    private static int counter = 0;


    private readonly IDateTimeProvider dateTimeProvider;

    private readonly BEM cycleDurationProperty;

    private readonly BEM loopSleepTimeProperty;

    private readonly ChannelBinding colorTemperatureBinding;

    private readonly ChannelBinding intensityBinding;

    /// <summary>
    /// Dynamic channels by index; an entry may hold only its port or only its property until both
    /// have been created.
    /// </summary>
    private readonly Dictionary<int, ChannelBinding> dynamicBindings;

    private long lastUpdateMicros;

    private bool livePreviewEnabled;

    private double previewPosition;

    private bool isDaytimeLoop;

    private bool previewPlayerActive;

    private double previewStep;

    private double previewEndPosition;

    private double previewStartPosition;


    protected override void OnPortCreated(RuntimePort port)
    {
      base.OnPortCreated(port);

      // Only identifiers with the dynamic prefix belong to a channel. The port and the property
      // for one index can be created in either order, so each handler gets or creates the shared
      // binding.
      if (port.Identifier.StartsWith(OPS.K(12075), StringComparison.Ordinal))
      {
        int index = HumanCentricLightingBlock.ParseIndexFromDynamicIdentifier(port.Identifier);
        if (!this.dynamicBindings.TryGetValue(index, out ChannelBinding binding))
        {
          binding = new ChannelBinding();
          this.dynamicBindings.Add(index, binding);
        }

        // Other dynamic ports of the same index create the binding but are not stored in it.
        if (port.Identifier == HumanCentricLightingBlock.CreateDynamicOutPortIdentifier(index))
        {
          binding.OutputPort = (RuntimeDataPort)port;
        }
      }
    }

    protected override void OnPortRemoved(RuntimePort port)
    {
      base.OnPortRemoved(port);
      if (port.Identifier.StartsWith(OPS.K(12075), StringComparison.Ordinal))
      {
        int index = HumanCentricLightingBlock.ParseIndexFromDynamicIdentifier(port.Identifier);
        // Removing either the port or the property drops the whole binding for that index,
        // including the other half.
        this.dynamicBindings.Remove(index);
      }
    }

    protected override void OnPropertyCreated(RuntimeBlockProperty property)
    {
      base.OnPropertyCreated(property);
      if (property.Identifier.StartsWith(OPS.K(12075), StringComparison.Ordinal))
      {
        int index = HumanCentricLightingBlock.ParseIndexFromDynamicIdentifier(property.Identifier);
        if (!this.dynamicBindings.TryGetValue(index, out ChannelBinding binding))
        {
          binding = new ChannelBinding();
          this.dynamicBindings.Add(index, binding);
        }

        if (property.Identifier == HumanCentricLightingBlock.CreateDynamicValuesIdentifier(index))
        {
          binding.ValuesProperty = (TimeValuePairArrayRuntimeBlockProperty)property;
        }
      }
    }

    protected override void OnPropertyRemoved(RuntimeBlockProperty property)
    {
      base.OnPropertyRemoved(property);
      if (property.Identifier.StartsWith(OPS.K(12075), StringComparison.Ordinal))
      {
        int index = HumanCentricLightingBlock.ParseIndexFromDynamicIdentifier(property.Identifier);
        this.dynamicBindings.Remove(index);
      }
    }

    protected override void OnPropertyChanged(RuntimeBlockProperty property)
    {
      base.OnPropertyChanged(property);
      if (property.Descriptor == HumanCentricLightingBlock.PropertyEnableLivePreview)
      {
        // Acts only when the flag actually flips. Turning preview off stops the player and moves
        // the position back to the preview start before passing the property on.
        if (this.livePreviewEnabled != (bool)property.GetValue())
        {
          this.livePreviewEnabled = (bool)property.GetValue();
          if (this.livePreviewEnabled)
          {
            this.OY(false);
          }
          else
          {
            this.OY<bool, bool>(HumanCentricLightingBlock.PropertyLivePreviewPlayerActive, false);
            this.OY<double, double>(HumanCentricLightingBlock.PropertyPositionLivePreview, this.previewStartPosition);

            base.OY(property);
          }
        }
      }
      else if (property.Descriptor == HumanCentricLightingBlock.PropertyPositionLivePreview)
      {
        // The cached position follows the property only when it moves by more than double.Epsilon.
        if (Math.Abs(this.previewPosition - (double)property.GetValue()) > double.Epsilon)
        {
          this.previewPosition = (double)property.GetValue();
        }
      }
      else if (property.Descriptor == HumanCentricLightingBlock.PropertyIsDaytimeLoop)
      {
        this.isDaytimeLoop = (bool)property.Value;
        this.OY(false);
      }
      else if (property.Descriptor == HumanCentricLightingBlock.PropertyPreviewStartTime || property.Descriptor == HumanCentricLightingBlock.PropertyPreviewEndTime)
      {
        this.OY(false);
      }
      else if (property.Descriptor == HumanCentricLightingBlock.PropertyLivePreviewPlayerActive)
      {
        this.previewPlayerActive = (bool)property.Value;
        if (this.livePreviewEnabled)
        {
          // While preview is on, stopping the player returns the position to the preview start.
          if (!this.previewPlayerActive)
          {
            this.OY<double, double>(HumanCentricLightingBlock.PropertyPositionLivePreview, this.previewStartPosition);
          }
          else
          {
            base.OY(property);
          }
        }
      }
      // Runs after the branch above for every property, so curve properties rebind the fixed
      // color-temperature and intensity channels only while preview is on.
      if (this.livePreviewEnabled)
      {
        if (property.Descriptor == HumanCentricLightingBlock.PropertyColorTemperatureValues)
        {
          this.colorTemperatureBinding.OutputPort = this.GetPort<long, long>(HumanCentricLightingBlock.ColorTemperature);
          this.colorTemperatureBinding.ValuesProperty = (TimeValuePairArrayRuntimeBlockProperty)property;
        }
        else if (property.Descriptor == HumanCentricLightingBlock.PropertyIntensityValues)
        {
          this.intensityBinding.OutputPort = this.GetPort<double, double>(HumanCentricLightingBlock.Intensity);
          this.intensityBinding.ValuesProperty = (TimeValuePairArrayRuntimeBlockProperty)property;
        }
      }
    }

    protected override void OnTimerElapsed(long eventTimeInMicros)
    {
      base.OnTimerElapsed(eventTimeInMicros);

      // Cycle duration is in seconds: 60 becomes 60,000,000 microseconds.
      double intervalMicros = this.cycleDurationProperty.Value * 1000000.0;
      if (this.livePreviewEnabled)
      {
        if (this.previewPlayerActive)
        {
          // One step per tick, clamped so the position never passes 1.0, the end of the day.
          this.previewPosition += this.previewStep;
          if (this.previewPosition > 1.0)
          {
            this.previewPosition = 1.0;
          }

          this.OY<double, double>(HumanCentricLightingBlock.PropertyPositionLivePreview, this.previewPosition);
          // The end is reached when the position is within one step of the preview end or sits at
          // 1.0.
          if (Math.Abs(this.previewPosition - this.previewEndPosition) < this.previewStep + double.Epsilon || Math.Abs(this.previewPosition - 1.0) < double.Epsilon)
          {
            // With looping and the start before the end, the position is set back to the start. A
            // start after the end spans midnight: with start 0.8 and end 0.2, the property is set
            // to 0.0 once the position reaches 1.0, and back to 0.8 once it is within a step of
            // 0.2.
            if (this.isDaytimeLoop && this.previewStartPosition < this.previewEndPosition)
            {
              this.OY<double, double>(HumanCentricLightingBlock.PropertyPositionLivePreview, this.previewStartPosition);
            }
            else if (this.isDaytimeLoop && this.previewStartPosition > this.previewEndPosition)
            {
              if (Math.Abs(this.previewPosition - 1.0) < double.Epsilon)
              {
                this.OY<double, double>(HumanCentricLightingBlock.PropertyPositionLivePreview, 0.0);
              }
              else if (Math.Abs(this.previewPosition - this.previewEndPosition) < this.previewStep + double.Epsilon)
              {
                this.OY<double, double>(HumanCentricLightingBlock.PropertyPositionLivePreview, this.previewStartPosition);
              }
            }
            else
            {
              // Without looping, or with the start equal to the end, the player is switched off.
              this.OY<bool, bool>(HumanCentricLightingBlock.PropertyLivePreviewPlayerActive, false);
            }
          }
        }

        // During preview the throttle uses the loop sleep time instead of the cycle duration.
        intervalMicros = this.loopSleepTimeProperty.Value * 1000000.0;
      }

      long now = HighResolutionCounter.Microseconds;
      // Passes the cycle-duration property on at most once per interval; an interval of zero lets
      // every tick through.
      if (now >= this.lastUpdateMicros + intervalMicros)
      {
        this.lastUpdateMicros = now;
        base.OY(this.cycleDurationProperty);
      }
    }

    private void ResetLivePreview()
    {
      this.OY<bool, bool>(HumanCentricLightingBlock.PropertyLivePreviewPlayerActive, false);
      this.OY<bool, bool>(HumanCentricLightingBlock.PropertyEnableLivePreview, false);
      this.OY<double, double>(HumanCentricLightingBlock.PropertyPositionLivePreview, 0.0);

      this.previewEndPosition = 1.0;
    }

    /// <summary>
    /// Interpolates between the last pair before the time of day and the first pair at or after it,
    /// wrapping around midnight when either side is missing. A null or empty array leaves the
    /// output untouched.
    /// </summary>
    private void UpdateOutput(ChannelBinding binding, bool usePreviewTime)
    {
      var values = binding.ValuesProperty?.Value;
      if (values != null && values.Length > 0)
      {
        TimeValuePair previous = null;
        TimeValuePair next = null;
        DateTime now = this.dateTimeProvider.Now;
        // With usePreviewTime the time comes from the preview position, so 0.25 means 06:00.
        TimeSpan timeOfDay = !usePreviewTime ? now.TimeOfDay : this.GetPreviewTimeOfDay();

        for (int i = 0; i < values.Length; i++)
        {
          TimeValuePair pair = values[i];
          // Pair times count only hours and minutes, while the time of day keeps its seconds.
          var pairTime = new TimeSpan(pair.Time.Hour, pair.Time.Minute, 0);
          // The scan expects pairs ordered by time and stops at the first one not earlier than
          // now.
          if (timeOfDay > pairTime)
          {
            previous = pair;
          }
          else
          {
            next = pair;
            break;
          }
        }

        // With no later pair, next wraps to the first pair; with no earlier pair, previous wraps
        // to the last one, across midnight.
        if (next == null)
        {
          next = values[0];
        }

        if (previous == null)
        {
          previous = values[values.Length - 1];
        }

        TimeSpan previousTime = new TimeSpan(previous.Time.Hour, previous.Time.Minute, 0);
        TimeSpan nextTime = new TimeSpan(next.Time.Hour, next.Time.Minute, 0);

        double previousMillis = previousTime.TotalMilliseconds;
        double nextMillis = nextTime.TotalMilliseconds;
        // A next time before the previous time lies on the following day, so 24 hours in
        // milliseconds is added.
        if (nextMillis < previousMillis)
        {
          nextMillis += 86400000.0;
        }

        double spanMillis = nextMillis - previousMillis;

        double valueDelta = next.Value - previous.Value;

        double value = previous.Value;
        // A zero span, as with a single pair, keeps the previous pair's value.
        if (Math.Abs(spanMillis) > 0)
        {
          double slope = valueDelta / spanMillis;
          // Example with 22:00 at 2000 and 06:00 at 2700, at 03:00: previous is 79,200,000 ms and
          // next becomes 108,000,000. The offset of -68,400,000 wraps to 18,000,000, so the value
          // is 2000 + 700 × 18/28.8 = 2437.5.
          double offsetMillis = timeOfDay.TotalMilliseconds - previousMillis;
          if (offsetMillis < 0)
          {
            offsetMillis += 86400000.0;
          }

          double increment = slope * offsetMillis;
          value += increment;
        }

        binding.OutputPort.SetValueFromOwner(this, value);
      }
    }

    private static double GetDayFraction(DateTime time)
    {
      double seconds = time.TimeOfDay.TotalSeconds;
      // The factor is 1/86400, so the result is the fraction of the day: 12:00 gives 43,200
      // seconds and 0.5.
      return 0.0000115740740740740737 * seconds;
    }

    private TimeSpan GetPreviewTimeOfDay()
    {
      return TimeSpan.FromSeconds(86400.0 * this.previewPosition);
    }


    /// <summary>
    /// Pairs an output port with its time/value curve; UpdateOutput reads the curve and writes the
    /// port.
    /// </summary>
    private class ChannelBinding
    {
      public RuntimeDataPort OutputPort;

      public TimeValuePairArrayRuntimeBlockProperty ValuesProperty;
    }
  }


  internal sealed class HumanCentricLightingFactory : RuntimeBlockFactory
  {
    private readonly IDateTimeProvider dateTimeProvider;

    public HumanCentricLightingFactory(IDateTimeProvider dateTimeProvider)
      : base(HumanCentricLightingBlock.Type)
    {
      // Every block built by this factory shares this date and time source.
      this.dateTimeProvider = dateTimeProvider;
    }

    internal override RuntimeBlock CreateRuntimeBlock(RuntimeWorkflowModel model, INotifyInitialized initializedNotifier, Guid id, object data, SympholightCore.Workflow.Model.WorkflowScheduleModes scheduleMode, Guid instanceId)
    {
      return new HumanCentricLightingRuntimeBlock(model, initializedNotifier, id, data, scheduleMode, instanceId, this.dateTimeProvider);
    }
  }
}
