/*
 * Connects a workflow block to a colored render object. Input colors are applied to the object,
 * and color changes on the object are published to a ProPhoto color output and four 0–255 channel
 * outputs. Changes of the object's color property are merged into mNewColor; each timer tick
 * compares mNewColor with mLastColor, applies the result and writes only the outputs whose
 * channels moved by more than CompareValue, or all of them on the first tick. Input connections
 * write channels directly into mLastColor and the object. Visibility is mirrored to IsVisibleOut
 * from the object's Visible property, and color picks arriving within 200 ms of initialization are
 * dropped.
 */
using System;
using Torverex.Base.Utils;
using Torverex.Content;
using Torverex.Content.ActionPad.Controls.ContentModel;
using Torverex.Content.Model;
using Torverex.Contracts.Internal.Common;
using Torverex.Scripting.Compatibility;
using SympholightCore.Workflow.Engine;
using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.Descriptors;

namespace SympholightCore.Workflow.SkdGeneric.Color
{
  internal sealed class PPColorEngine : RenderObjectEngine<IColoredObject>
  {
    /// <summary>
    /// Scales a 0–255 byte to a 0–1 channel: 255 gives about 1.0 and 128 about 0.502.
    /// </summary>
    private const Single ColorByteFactor = 0.003921569f;
    /// <summary>
    /// Channel differences at or below this are not counted as modified; one byte step is about
    /// 0.0039, so any whole-byte change exceeds it.
    /// </summary>
    private const Double CompareValue = 0.001;
    /// <summary>
    /// Window after initialization during which color picks from the object are ignored.
    /// </summary>
    private const long RateLimitThresholdInMillis = 200L;
    private readonly RuntimeDataPort<ProPhotoColor> mPPColorPort;
    private readonly RuntimeDataPort<long> mRedInPort;
    private readonly RuntimeDataPort<long> mGreenInPort;
    private readonly RuntimeDataPort<long> mBlueInPort;
    private readonly RuntimeDataPort<long> mAlphaInPort;
    /// <summary>
    /// Forces every output to be written on the first timer tick that finds an object, even when no
    /// channel changed; it is cleared after that tick.
    /// </summary>
    private bool mFirstRefresh;
    /// <summary>
    /// Absolute deadline in HighResolutionCounter microseconds, set by RateLimiter.
    /// </summary>
    private long mRateLimitThresholdInMicros;
    /// <summary>
    /// Color last applied to the object and published; its flags mark channels whose per-channel
    /// outputs are still to be written.
    /// </summary>
    private ColorData mLastColor;
    /// <summary>
    /// Latest color picked on the object, waiting for the next timer tick; its flags say which
    /// channels moved relative to the previous pick.
    /// </summary>
    private ColorData mNewColor;

    public PPColorEngine(RuntimeWorkflowModel workflowModel, INotifyInitialized notifyInitialized, RuntimeContent customContent, 
      Guid blockId, object createConfig, string targetId, WorkflowScheduleModes scheduleMode, Guid processId)
      : base(workflowModel, notifyInitialized, ProPhotoColorBlockDescriptor.Instance, customContent, blockId, 
        createConfig, scheduleMode, processId, targetId)
    {
      this.mPPColorPort = (RuntimeDataPort<ProPhotoColor>)this.GetPort(ProPhotoColorBlockDescriptor.PPColorIn);
      this.mRedInPort = (RuntimeDataPort<long>)this.GetPort(ProPhotoColorBlockDescriptor.RedIn);
      this.mGreenInPort = (RuntimeDataPort<long>)this.GetPort(ProPhotoColorBlockDescriptor.GreenIn);
      this.mBlueInPort = (RuntimeDataPort<long>)this.GetPort(ProPhotoColorBlockDescriptor.BlueIn);
      this.mAlphaInPort = (RuntimeDataPort<long>)this.GetPort(ProPhotoColorBlockDescriptor.AlphaIn);

      // Both colors start black, so the first comparison has a defined baseline.
      this.mLastColor.ProPhotoColor = ProPhotoColors.Black;
      this.mNewColor.ProPhotoColor = ProPhotoColors.Black;
      if (this.RuntimeObject != null)
      {
        this.RuntimeObject.PropertyChanged += this.RuntimeObjectPropertyChanged;
      }
    }

    protected override void OnDestroy()
    {
      if (this.RuntimeObject != null)
      {
        this.RuntimeObject.PropertyChanged -= this.RuntimeObjectPropertyChanged;
      }

      base.OnDestroy();
    }

    /// <summary>
    /// Seeds IsVisibleOut from the IsVisible property when that property is created; the property
    /// is cast to bool without a check.
    /// </summary>
    protected override void OnPropertyCreated(RuntimeBlockProperty property)
    {
      base.OnPropertyCreated(property);
      if (property.Descriptor.Identifier == ProPhotoColorBlockDescriptor.IsVisible.PropertyDescriptor.Identifier)
      {
        RuntimeBlockProperty<bool> runtimeBlockProperty = (RuntimeBlockProperty<bool>)property;
        RuntimeDataPort isVisiblePort = this.GetPort(ProPhotoColorBlockDescriptor.IsVisibleOut);
        if (isVisiblePort != null)
        {
          isVisiblePort.SetValueFromOwner(this, runtimeBlockProperty.Value);
        }
      }
    }

    /// <summary>
    /// When the IsVisible input port is created, its current value is copied to IsVisibleOut.
    /// </summary>
    protected override void OnPortCreated(RuntimePort port)
    {
      base.OnPortCreated(port);
      if (port.PortDescriptor == ProPhotoColorBlockDescriptor.IsVisible.PortDescriptor)
      {
        RuntimeDataPort runtimeDataPort = port as RuntimeDataPort;
        if (runtimeDataPort != null)
        {
          RuntimeDataPort isVisiblePort = this.GetPort(ProPhotoColorBlockDescriptor.IsVisibleOut);
          if (isVisiblePort != null)
          {
            isVisiblePort.SetValueFromOwner(this, runtimeDataPort.CurrentValue);
          }
        }
      }
    }

    protected override void OnInitialized()
    {
      base.OnInitialized();

      // Setting mFirstRefresh and the rate-limit deadline here means the first tick after
      // initialization writes all outputs, and picks during the next 200 ms are dropped.
      this.mFirstRefresh = true;

      this.RateLimiter();

      RuntimeDataPort isVisiblePort = this.GetPort(ProPhotoColorBlockDescriptor.IsVisibleOut);
      // Visibility is read from the object's Visible content property when there is an object;
      // otherwise IsVisibleOut sends its own value again.
      RuntimeProperty isVisibleProperty = ((RuntimeContentObject)this.RuntimeObject)?.GetProperty(ApRect.PropertyVisible);
      if (isVisiblePort != null)
      {
        isVisiblePort.SetValueFromOwner(this, isVisibleProperty != null ? isVisibleProperty.Value : isVisiblePort.CurrentValue);
      }
    }

    /// <summary>
    /// Applies and publishes the pending color. ColorData uses default struct equality over the
    /// color and all four flags, so a pass runs when the color or any flag differs, or on the first
    /// refresh. While no object is attached nothing happens and mFirstRefresh stays set.
    /// </summary>
    protected override void OnTimerElapsed(long eventTimeInMicros)
    {
      base.OnTimerElapsed(eventTimeInMicros);

      if (!this.mNewColor.Equals(this.mLastColor) || this.mFirstRefresh)
      {
        IColoredObject coloredObject = this.RuntimeObject;
        if (coloredObject != null)
        {
          // CompareColor copies mNewColor into mLastColor and keeps a channel flag only where the
          // pick flagged it and it differs from the last applied value by more than CompareValue.
          // Example: last R is 0.20 and new R is 0.50, so RedModified becomes true; a new R of
          // 0.2005 leaves it false.
          CompareColor(ref this.mLastColor, this.mNewColor);
          coloredObject.SetColor(this.mLastColor.ProPhotoColor);

          RuntimeDataPort port;
          // The composite output is written when any channel changed; the outputs of unchanged
          // channels are left untouched.
          if (this.mLastColor.RedModified || this.mLastColor.GreenModified || 
            this.mLastColor.BlueModified || this.mLastColor.AlphaModified || this.mFirstRefresh)
          {
            port = this.GetPort(ProPhotoColorBlockDescriptor.PPColorOut) as RuntimeDataPort;
            if (port != null)
            {
              port.SetValueFromOwner(this, this.mLastColor.ProPhotoColor);
            }
          }

          if (this.mLastColor.RedModified || this.mFirstRefresh)
          {
            // Converts back to a byte by multiplying by 255 and truncating, so 1.0 gives 255 and
            // 0.5 gives 127. Each flag is cleared once its output is written, so the same change
            // is not sent twice.
            Int64 colorValue = (Byte)(this.mLastColor.ProPhotoColor.R * 255);
            this.mLastColor.RedModified = false;

            port = this.GetPort(ProPhotoColorBlockDescriptor.RedOut);
            if (port != null)
            {
              port.SetValueFromOwner(this, colorValue);
            }
          }

          if (this.mLastColor.GreenModified || this.mFirstRefresh)
          {
            Int64 colorValue = (Byte)(this.mLastColor.ProPhotoColor.G * 255);
            this.mLastColor.GreenModified = false;

            port = this.GetPort(ProPhotoColorBlockDescriptor.GreenOut);
            if (port != null)
            {
              port.SetValueFromOwner(this, colorValue);
            }
          }

          if (this.mLastColor.BlueModified || this.mFirstRefresh)
          {
            Int64 colorValue = (Byte)(this.mLastColor.ProPhotoColor.B * 255);
            this.mLastColor.BlueModified = false;

            port = this.GetPort(ProPhotoColorBlockDescriptor.BlueOut);
            if (port != null)
            {
              port.SetValueFromOwner(this, colorValue);
            }
          }

          if (this.mLastColor.AlphaModified || this.mFirstRefresh)
          {
            Int64 colorValue = (Byte)(this.mLastColor.ProPhotoColor.A * 255);
            this.mLastColor.AlphaModified = false;

            port = this.GetPort(ProPhotoColorBlockDescriptor.AlphaOut);
            if (port != null)
            {
              port.SetValueFromOwner(this, colorValue);
            }
          }

          this.mFirstRefresh = false;
        }
      }
    }

    /// <summary>
    /// Feeds a newly connected input straight into mLastColor and applies it to the object at once,
    /// without waiting for a tick. mNewColor and the modified flags are left unchanged, so this
    /// path writes no outputs.
    /// </summary>
    protected override void OnPortConnected(WorkflowConnection<RuntimePort> connection)
    {
      base.OnPortConnected(connection);

      IColoredObject coloredObject = this.RuntimeObject;
      if (coloredObject != null)
      {
        if (connection.InPort.PortDescriptor == ProPhotoColorBlockDescriptor.PPColorIn)
        {
          RuntimeDataPort<ProPhotoColor> runtimeDataPort = connection.OutPort as RuntimeDataPort<ProPhotoColor>;
          if (runtimeDataPort != null)
          {
            this.mLastColor.ProPhotoColor.R = runtimeDataPort.CurrentValue.R;
            this.mLastColor.ProPhotoColor.G = runtimeDataPort.CurrentValue.G;
            this.mLastColor.ProPhotoColor.B = runtimeDataPort.CurrentValue.B;
            this.mLastColor.ProPhotoColor.A = runtimeDataPort.CurrentValue.A;
            coloredObject.SetColor(this.mLastColor.ProPhotoColor);
          }
        }
        else if (connection.InPort.PortDescriptor == ProPhotoColorBlockDescriptor.RedIn)
        {
          RuntimeDataPort<long> runtimeDataPort = connection.OutPort as RuntimeDataPort<long>;
          if (runtimeDataPort != null)
          {
            // Channel inputs are clamped to 0–255 and then scaled: an upstream 300 becomes 255 and
            // then about 1.0, and -5 becomes 0.
            this.mLastColor.ProPhotoColor.R = ColorByteFactor * Clamp(runtimeDataPort.CurrentValue);
            coloredObject.SetColor(this.mLastColor.ProPhotoColor);
          }
        }
        else if (connection.InPort.PortDescriptor == ProPhotoColorBlockDescriptor.GreenIn)
        {
          RuntimeDataPort<long> runtimeDataPort = connection.OutPort as RuntimeDataPort<long>;
          if (runtimeDataPort != null)
          {
            this.mLastColor.ProPhotoColor.G = ColorByteFactor * Clamp(runtimeDataPort.CurrentValue);
            coloredObject.SetColor(this.mLastColor.ProPhotoColor);
          }
        }
        else if (connection.InPort.PortDescriptor == ProPhotoColorBlockDescriptor.BlueIn)
        {
          RuntimeDataPort<long> runtimeDataPort = connection.OutPort as RuntimeDataPort<long>;
          if (runtimeDataPort != null)
          {
            this.mLastColor.ProPhotoColor.B = ColorByteFactor * Clamp(runtimeDataPort.CurrentValue);
            coloredObject.SetColor(this.mLastColor.ProPhotoColor);
          }
        }
        else if (connection.InPort.PortDescriptor == ProPhotoColorBlockDescriptor.AlphaIn)
        {
          RuntimeDataPort<long> runtimeDataPort = connection.OutPort as RuntimeDataPort<long>;
          if (runtimeDataPort != null)
          {
            this.mLastColor.ProPhotoColor.A = ColorByteFactor * Clamp(runtimeDataPort.CurrentValue);
            coloredObject.SetColor(this.mLastColor.ProPhotoColor);
          }
        }
        else if (connection.InPort.PortDescriptor == ProPhotoColorBlockDescriptor.IsVisible.PortDescriptor)
        {
          // GetInputPortValue lets a bool IsVisible property win over the port value.
          coloredObject.SetIsVisible(this.GetInputPortValue(ProPhotoColorBlockDescriptor.IsVisible));
        }
      }
    }

    /// <summary>
    /// Only the IsVisible property is forwarded to the object; other property changes have no
    /// effect here.
    /// </summary>
    protected override void OnPropertyChanged(RuntimeBlockProperty property)
    {
      base.OnPropertyChanged(property);

      IColoredObject coloredObject = this.RuntimeObject;
      if (coloredObject != null)
      {
        if (property.Descriptor.Identifier == ProPhotoColorBlockDescriptor.IsVisible.PropertyDescriptor.Identifier)
        {
          RuntimeBlockProperty<Boolean> isVisibleProperty = property as RuntimeBlockProperty<Boolean>;
          if (isVisibleProperty != null)
          {
            coloredObject.SetIsVisible(isVisibleProperty.Value);
          }
        }
      }
    }

    /// <summary>
    /// Merges inColorData into currentColorData. Each flag becomes true only if the incoming flag
    /// is set and the channel differs by more than CompareValue, and then all four channel values
    /// are copied regardless of the flags. The flags must be computed before the copy because they
    /// compare the old values against the new ones.
    /// </summary>
    private static void CompareColor(ref ColorData currentColorData, ColorData inColorData)
    {
      currentColorData.RedModified = inColorData.RedModified &&
                                      Math.Abs(currentColorData.ProPhotoColor.R - inColorData.ProPhotoColor.R) > CompareValue;
      currentColorData.GreenModified = inColorData.GreenModified && 
                                        Math.Abs(currentColorData.ProPhotoColor.G - inColorData.ProPhotoColor.G) > CompareValue;
      currentColorData.BlueModified = inColorData.BlueModified &&
                                       Math.Abs(currentColorData.ProPhotoColor.B - inColorData.ProPhotoColor.B) > CompareValue;
      currentColorData.AlphaModified = inColorData.AlphaModified &&
                                        Math.Abs(currentColorData.ProPhotoColor.A - inColorData.ProPhotoColor.A) > CompareValue;

      currentColorData.ProPhotoColor.R = inColorData.ProPhotoColor.R;
      currentColorData.ProPhotoColor.G = inColorData.ProPhotoColor.G;
      currentColorData.ProPhotoColor.B = inColorData.ProPhotoColor.B;
      currentColorData.ProPhotoColor.A = inColorData.ProPhotoColor.A;
    }

    private void RateLimiter()
    {
      // Sets the deadline to the current counter value plus 200 ms, converted to microseconds by
      // TimeUtils.
      this.mRateLimitThresholdInMicros = TimeUtils.AddMilliSecondsToMicros(HighResolutionCounter.Microseconds, RateLimitThresholdInMillis);
    }

    private Boolean RateLimiterActive()
    {
      // True until the high-resolution counter passes the deadline; in this class the deadline is
      // set only in OnInitialized.
      return this.mRateLimitThresholdInMicros > HighResolutionCounter.Microseconds;
    }

    /// <summary>
    /// Handles changes of the object's own properties. Visible goes to IsVisibleOut at once, while
    /// the color property is recorded in mNewColor for the next tick unless the rate limiter is
    /// active. Events for properties of other objects are ignored.
    /// </summary>
    private void RuntimeObjectPropertyChanged(object sender, ValueEventArgs<RuntimeProperty> e)
    {
      IColoredObject coloredObject = this.RuntimeObject;
      if (coloredObject != null && coloredObject == e.Value.OwnerObject)
      {
        if (e.Value.Description == ApRect.PropertyVisible)
        {
          RuntimeDataPort isVisiblePort = this.GetPort(ProPhotoColorBlockDescriptor.IsVisibleOut);
          if (isVisiblePort != null)
          {
            RuntimeProperty currentPropery = e.Value;
            isVisiblePort.SetValueFromOwner(this, currentPropery.Value);
          }
        }
        else if (e.Value.Description == ApBasicColorPicker.PropertyColor)
        {
          if (this.RateLimiterActive())
          {
            return;
          }

          RuntimeProperty currentPropery = e.Value;
          // Color values that are not a ProPhotoColor are ignored.
          if (currentPropery.Value is ProPhotoColor)
          {
            ColorData pickedColor = new ColorData();
            pickedColor.ProPhotoColor = (ProPhotoColor)currentPropery.Value;
            // All four flags are set on the pick, so CompareColor decides each channel purely by
            // its distance from the previous pick.
            pickedColor.RedModified = true;
            pickedColor.GreenModified = true;
            pickedColor.BlueModified = true;
            pickedColor.AlphaModified = true;
            CompareColor(ref this.mNewColor, pickedColor);
          }
        }
      }
    }

    /// <summary>
    /// Uses a bool block property first, then the port's CurrentValue, and returns true when
    /// neither exists.
    /// </summary>
    private Boolean GetInputPortValue(BooleanPropertyDescriptor descriptor)
    {
      Boolean defaultValue = true;

      // prefer property value if there is any
      RuntimeBlockProperty<Boolean> property = this.GetProperty(descriptor.PropertyDescriptor) as RuntimeBlockProperty<Boolean>;
      if (property != null)
      {
        defaultValue = property.Value;
      }
      else
      {
        // else use current value of input port
        RuntimeDataPort<Boolean> runtimeDataPort = (RuntimeDataPort<Boolean>)this.GetPort(descriptor.PortDescriptor);
        if (runtimeDataPort != null)
        {
          defaultValue = runtimeDataPort.CurrentValue;
        }
      }

      return defaultValue;
    }

    /// <summary>
    /// Example: -5 gives 0, 300 gives 255 and 128 stays 128.
    /// </summary>
    private static Byte Clamp(Int64 colorValue)
    {
      if (colorValue < 0)
      {
        return 0;
      }

      if (colorValue > 255)
      {
        return 255;
      }

      return (Byte)colorValue;
    }

    /// <summary>
    /// A color together with per-channel flags saying which channels changed enough to be
    /// published.
    /// </summary>
    private struct ColorData
    {
      public ProPhotoColor ProPhotoColor;
      public Boolean RedModified;
      public Boolean GreenModified;
      public Boolean BlueModified;
      public Boolean AlphaModified;
    }
  }
}
