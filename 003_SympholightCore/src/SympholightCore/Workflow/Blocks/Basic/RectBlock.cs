/*
 * Connects a workflow block to a color picker wheel control and keeps the control's color and
 * visibility in step with the workflow. When a connection is made to the color input, or to the
 * red, green, blue or alpha input, its current value is written straight into currentColor and the
 * control. Color changes the control reports are staged in pendingColor. OnTimerElapsed later
 * moves them into currentColor and publishes the full color, plus each changed channel as a byte,
 * on the output ports. OnInitialized sets forceUpdate, so that a later tick publishes every
 * output, and opens a 200 ms window in which the control's color reports are ignored.
 */
using Torverex.Content.ActionPad.Controls.ContentModel;
using Torverex.Content.Model;
using SympholightCore.ActionPad;
using Torverex.Scripting.Compatibility;
using SympholightCore.Workflow.Engine;
using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.Descriptors;
using System;

namespace SympholightCore.Workflow.Blocks.Basic
{
    using Math = System.Math;

    /// <summary>
    /// Block; Rect
    /// </summary>
    internal sealed class RectBlock : ContentRuntimeBlock<ApColorPickerWheelImpl>
    {
        #region Fields

        /// <summary>
        /// Scale from a byte to a color component.
        /// </summary>
        private const float OneOverBYTE = 0.003921569f;

        /// <summary>
        /// Minimum change of a color component.
        /// </summary>
        private const float ColorTolerance = 0.001f;

        /// <summary>
        /// Color input port.
        /// </summary>
        private readonly RuntimeDataPort<ProPhotoColor> colorInPort;

        /// <summary>
        /// Red input port.
        /// </summary>
        private readonly RuntimeDataPort<long> redInPort;

        /// <summary>
        /// Green input port.
        /// </summary>
        private readonly RuntimeDataPort<long> greenInPort;

        /// <summary>
        /// Blue input port.
        /// </summary>
        private readonly RuntimeDataPort<long> blueInPort;

        /// <summary>
        /// Alpha input port.
        /// </summary>
        private readonly RuntimeDataPort<long> alphaInPort;

        /// <summary>
        /// Force output of all values.
        /// </summary>
        private bool forceUpdate;

        /// <summary>
        /// Time until commands from the control are ignored.
        /// </summary>
        private long commandBlockedUntil;

        /// <summary>
        /// Current color.
        /// </summary>
        private RectBlockColor currentColor;

        /// <summary>
        /// Pending color.
        /// </summary>
        private RectBlockColor pendingColor;

        #endregion

        #region Constructors

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="model">
        /// Engine.
        /// </param>
        /// <param name="notify">
        /// Notification.
        /// </param>
        /// <param name="content">
        /// Content.
        /// </param>
        /// <param name="identifier">
        /// Identifier.
        /// </param>
        /// <param name="data">
        /// Data.
        /// </param>
        /// <param name="targetId">
        /// Target ID.
        /// </param>
        /// <param name="scheduleMode">
        /// Schedule mode.
        /// </param>
        /// <param name="runtimeId">
        /// Runtime ID.
        /// </param>
        public RectBlock(
            RuntimeWorkflowModel model,
            INotifyInitialized notify,
            RuntimeContent content,
            Guid identifier,
            object data,
            string targetId,
            WorkflowScheduleModes scheduleMode,
            Guid runtimeId)
            : base(
                model,
                notify,
                RectBlockType.BlockType,
                content,
                identifier,
                data,
                scheduleMode,
                runtimeId,
                targetId)
        {
            // The five input ports are fetched once and kept in readonly fields. Only the color
            // port uses an explicit cast, so a color port of another type throws during
            // construction.
            this.colorInPort = (RuntimeDataPort<ProPhotoColor>)this.GetPort(RectBlockType.ColorPort);
            this.redInPort = this.GetPort(RectBlockType.RedPort);
            this.greenInPort = this.GetPort(RectBlockType.GreenPort);
            this.blueInPort = this.GetPort(RectBlockType.BluePort);
            this.alphaInPort = this.GetPort(RectBlockType.AlphaPort);

            // Both colors start as black. Until the control reports a color or an input is
            // connected, a forced publish sends black with byte values of 0.
            this.currentColor.Color = ProPhotoColors.Black;
            this.pendingColor.Color = ProPhotoColors.Black;

            // The handler is moved to a new control in OnContentUpdated and removed in OnDestroy;
            // until then the content object's event keeps this block reachable.
            if (this.Content != null)
            {
                this.Content.PropertyChanged += this.OnContentPropertyChanged;
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// On destroy.
        /// </summary>
        protected override void OnDestroy()
        {
            // Content may be null by now, so the unsubscribe is guarded.
            if (this.Content != null)
            {
                this.Content.PropertyChanged -= this.OnContentPropertyChanged;
            }

            base.OnDestroy();
        }

        /// <summary>
        /// On content updated: the handler leaves the old control and is on the new one once.
        /// </summary>
        /// <param name="oldControlData">
        /// Old data.
        /// </param>
        /// <param name="newControlData">
        /// New data.
        /// </param>
        protected override void OnContentUpdated(ApColorPickerWheelImpl oldControlData, ApColorPickerWheelImpl newControlData)
        {
            base.OnContentUpdated(oldControlData, newControlData);

            if (oldControlData != null)
            {
                oldControlData.PropertyChanged -= this.OnContentPropertyChanged;
            }

            if (newControlData != null)
            {
                // Removing the handler first avoids a second subscription when the new control is
                // the object the constructor already subscribed to.
                newControlData.PropertyChanged -= this.OnContentPropertyChanged;
                newControlData.PropertyChanged += this.OnContentPropertyChanged;
            }
        }

        /// <summary>
        /// On property created.
        /// </summary>
        /// <param name="property">
        /// Property.
        /// </param>
        protected override void OnPropertyCreated(RuntimeBlockProperty property)
        {
            base.OnPropertyCreated(property);

            // The visible property's value is copied to IsVisiblePort as soon as the property
            // exists. The direct cast expects a bool property.
            if (property.Descriptor.Identifier == RectBlockType.VisibleInput.PropertyDescriptor.Identifier)
            {
                RuntimeBlockProperty<bool> p = (RuntimeBlockProperty<bool>)property;
                RuntimeDataPort port = this.GetPort(RectBlockType.IsVisiblePort);
                port?.SetValueFromOwner(this, p.Value);
            }
        }

        /// <summary>
        /// On port created.
        /// </summary>
        /// <param name="port">
        /// Port.
        /// </param>
        protected override void OnPortCreated(RuntimePort port)
        {
            base.OnPortCreated(port);

            if (port.PortDescriptor == RectBlockType.VisibleInput.PortDescriptor)
            {
                // When the visible input port is created, its untyped current value is copied to
                // IsVisiblePort. Ports that are not data ports are skipped.
                RuntimeDataPort data = port as RuntimeDataPort;
                if (data != null)
                {
                    RuntimeDataPort p = this.GetPort(RectBlockType.IsVisiblePort);
                    p?.SetValueFromOwner(this, data.CurrentValue);
                }
            }
        }

        /// <summary>
        /// On initialized.
        /// </summary>
        protected override void OnInitialized()
        {
            base.OnInitialized();

            // forceUpdate makes OnTimerElapsed publish the color and all four channels even when
            // nothing changed. The flag is cleared only after a tick that found a content object.
            this.forceUpdate = true;

            // For the next 200 ms, OnContentPropertyChanged drops color reports from the control,
            // so they never reach pendingColor.
            this.DelayCommandProcessing();

            RuntimeDataPort port = this.GetPort(RectBlockType.IsVisiblePort);
            RuntimeProperty property = this.Content?.GetProperty(ApRect.PropertyVisible);

            // The control's Visible property wins when it exists; otherwise the port writes its
            // own current value again. If port is null, the null-conditional skips the whole call
            // including its argument, so port.CurrentValue is never read on a null port.
            port?.SetValueFromOwner(this, property != null ? property.Value : port.CurrentValue);
        }

        /// <summary>
        /// On timer elapsed.
        /// </summary>
        /// <param name="eventTimeInMicros">
        /// Time.
        /// </param>
        protected override void OnTimerElapsed(long eventTimeInMicros)
        {
            base.OnTimerElapsed(eventTimeInMicros);

            // If there is no content object, nothing is copied or published and forceUpdate stays
            // set. The forced publish then happens on the first tick that finds a control.
            if (!this.pendingColor.Equals(this.currentColor) || this.forceUpdate)
            {
                ApColorPickerWheelImpl controlData = this.Content;
                if (controlData != null)
                {
                    // CopyColor works out currentColor's change flags from pendingColor's flags
                    // and the size of each channel's change, then overwrites the values. The
                    // control then receives the new color.
                    RectBlock.CopyColor(ref this.currentColor, this.pendingColor);
                    controlData.SetColor(this.currentColor.Color);

                    RuntimeDataPort port;

                    // The composite color output is written when any channel changed or a publish
                    // is forced. The flags are still set at this point, because they are cleared
                    // only in the per-channel blocks below.
                    if (this.currentColor.RedChanged || this.currentColor.GreenChanged || this.currentColor.BlueChanged || this.currentColor.AlphaChanged || this.forceUpdate)
                    {
                        port = this.GetPort(RectBlockType.CurrentColorPort) as RuntimeDataPort;
                        port?.SetValueFromOwner(this, this.currentColor.Color);
                    }

                    long tempValue;

                    if (this.currentColor.RedChanged || this.forceUpdate)
                    {
                        // Channels are floats that are turned back into bytes by multiplying by
                        // 255 and truncating in the cast. Example: R = 0.5 gives 127.5, which is
                        // published as 127. Each flag is cleared once its channel has been
                        // published.
                        tempValue = (byte)(this.currentColor.Color.R * 255);
                        this.currentColor.RedChanged = false;
                        port = this.GetPort(RectBlockType.CurrentRedPort);
                        port?.SetValueFromOwner(this, tempValue);
                    }

                    if (this.currentColor.GreenChanged || this.forceUpdate)
                    {
                        tempValue = (byte)(this.currentColor.Color.G * 255);
                        this.currentColor.GreenChanged = false;
                        port = this.GetPort(RectBlockType.CurrentGreenPort);
                        port?.SetValueFromOwner(this, tempValue);
                    }

                    if (this.currentColor.BlueChanged || this.forceUpdate)
                    {
                        tempValue = (byte)(this.currentColor.Color.B * 255);
                        this.currentColor.BlueChanged = false;
                        port = this.GetPort(RectBlockType.CurrentBluePort);
                        port?.SetValueFromOwner(this, tempValue);
                    }

                    if (this.currentColor.AlphaChanged || this.forceUpdate)
                    {
                        tempValue = (byte)(this.currentColor.Color.A * 255);
                        this.currentColor.AlphaChanged = false;
                        port = this.GetPort(RectBlockType.CurrentAlphaPort);
                        port?.SetValueFromOwner(this, tempValue);
                    }

                    // Clearing forceUpdate here means each OnInitialized causes one forced
                    // publish.
                    this.forceUpdate = false;
                }
            }
        }

        /// <summary>
        /// On port connected.
        /// </summary>
        /// <param name="connection">
        /// Connection.
        /// </param>
        protected override void OnPortConnected(WorkflowConnection<RuntimePort> connection)
        {
            base.OnPortConnected(connection);

            // Connecting an input applies its current value at once to currentColor and the
            // control. pendingColor, the change flags and the output ports are left unchanged
            // here.
            ApColorPickerWheelImpl controlData = this.Content;
            if (controlData != null)
            {
                if (connection.InPort.PortDescriptor == RectBlockType.ColorPort)
                {
                    RuntimeDataPort<ProPhotoColor> data = connection.OutPort as RuntimeDataPort<ProPhotoColor>;
                    if (data != null)
                    {
                        // The connected color is copied into currentColor one channel at a time.
                        // currentColor's change flags are not touched.
                        this.currentColor.Color.R = data.CurrentValue.R;
                        this.currentColor.Color.G = data.CurrentValue.G;
                        this.currentColor.Color.B = data.CurrentValue.B;
                        this.currentColor.Color.A = data.CurrentValue.A;
                        controlData.SetColor(this.currentColor.Color);
                    }
                }
                else if (connection.InPort.PortDescriptor == RectBlockType.RedPort)
                {
                    RuntimeDataPort<long> data = connection.OutPort as RuntimeDataPort<long>;
                    if (data != null)
                    {
                        // Byte inputs are clamped to 0..255 and scaled by OneOverBYTE, which is
                        // about 1/255. Example: 128 becomes about 0.502, 300 is clamped to 255 and
                        // gives about 1.0, and -5 gives 0.
                        this.currentColor.Color.R = OneOverBYTE * RectBlock.ClampToByte(data.CurrentValue);
                        controlData.SetColor(this.currentColor.Color);
                    }
                }
                else if (connection.InPort.PortDescriptor == RectBlockType.GreenPort)
                {
                    RuntimeDataPort<long> data = connection.OutPort as RuntimeDataPort<long>;
                    if (data != null)
                    {
                        this.currentColor.Color.G = OneOverBYTE * RectBlock.ClampToByte(data.CurrentValue);
                        controlData.SetColor(this.currentColor.Color);
                    }
                }
                else if (connection.InPort.PortDescriptor == RectBlockType.BluePort)
                {
                    RuntimeDataPort<long> data = connection.OutPort as RuntimeDataPort<long>;
                    if (data != null)
                    {
                        this.currentColor.Color.B = OneOverBYTE * RectBlock.ClampToByte(data.CurrentValue);
                        controlData.SetColor(this.currentColor.Color);
                    }
                }
                else if (connection.InPort.PortDescriptor == RectBlockType.AlphaPort)
                {
                    RuntimeDataPort<long> data = connection.OutPort as RuntimeDataPort<long>;
                    if (data != null)
                    {
                        this.currentColor.Color.A = OneOverBYTE * RectBlock.ClampToByte(data.CurrentValue);
                        controlData.SetColor(this.currentColor.Color);
                    }
                }
                else if (connection.InPort.PortDescriptor == RectBlockType.VisibleInput.PortDescriptor)
                {
                    // The visible input goes through ShouldRender, so an existing visible property
                    // wins over the value of the newly connected port.
                    controlData.SetVisible(this.ShouldRender());
                }
            }
        }

        /// <summary>
        /// On property changed.
        /// </summary>
        /// <param name="property">
        /// Property.
        /// </param>
        protected override void OnPropertyChanged(RuntimeBlockProperty property)
        {
            base.OnPropertyChanged(property);

            ApColorPickerWheelImpl controlData = this.Content;
            // Only edits to the visible property are handled. With no content object the edit is
            // dropped and is not applied again later from here.
            if (controlData != null && property.Descriptor.Identifier == RectBlockType.VisibleInput.PropertyDescriptor.Identifier)
            {
                RuntimeBlockProperty<bool> p = property as RuntimeBlockProperty<bool>;
                if (p != null)
                {
                    controlData.SetVisible(p.Value);
                }
            }
        }

        /// <summary>
        /// Copy values.
        /// </summary>
        /// <param name="target">
        /// Left.
        /// </param>
        /// <param name="source">
        /// Right.
        /// </param>
        private static void CopyColor(ref RectBlockColor target, RectBlockColor source)
        {
            // A flag is set only when the source marks the channel as changed and the channel
            // moves by more than ColorTolerance, which is smaller than one byte step of about
            // 0.0039. The comparison uses the target's old value, so the flags are computed before
            // the values below are overwritten. Example: target R is 0.5 and source R is 0.5005
            // with its flag set; the difference is 0.0005, so RedChanged becomes false.
            target.RedChanged = source.RedChanged && Math.Abs(target.Color.R - source.Color.R) > ColorTolerance;
            target.GreenChanged = source.GreenChanged && Math.Abs(target.Color.G - source.Color.G) > ColorTolerance;
            target.BlueChanged = source.BlueChanged && Math.Abs(target.Color.B - source.Color.B) > ColorTolerance;
            target.AlphaChanged = source.AlphaChanged && Math.Abs(target.Color.A - source.Color.A) > ColorTolerance;

            // The values are copied whether or not the change passed the tolerance. Example: after
            // the case above, R becomes 0.5005 even though RedChanged is false.
            target.Color.R = source.Color.R;
            target.Color.G = source.Color.G;
            target.Color.B = source.Color.B;
            target.Color.A = source.Color.A;
        }

        /// <summary>
        /// Delay command processing.
        /// </summary>
        private void DelayCommandProcessing()
        {
            // Stores a deadline, in microseconds, 200 ms after the current high-resolution counter
            // reading.
            this.commandBlockedUntil = Torverex.Base.Utils.HighResolutionCounter.AddMilliSecondsToMicros(Torverex.Base.Utils.HighResolutionCounter.Microseconds, 200);
        }

        /// <summary>
        /// Check command processing time.
        /// </summary>
        /// <returns>
        /// Command processing is still delayed.
        /// </returns>
        private bool IsCommandProcessingDelayed()
        {
            // Returns true until the counter passes the stored deadline. Before
            // DelayCommandProcessing is first called, the deadline is 0.
            return this.commandBlockedUntil > Torverex.Base.Utils.HighResolutionCounter.Microseconds;
        }

        /// <summary>
        /// Content object property changed.
        /// </summary>
        /// <param name="sender">
        /// Sender.
        /// </param>
        /// <param name="e">
        /// Event.
        /// </param>
        private void OnContentPropertyChanged(object sender, Torverex.Contracts.Internal.Common.ValueEventArgs<RuntimeProperty> e)
        {
            ApColorPickerWheelImpl controlData = this.Content;
            // Events are handled only when the changed property belongs to the current content
            // object.
            if (controlData != null && controlData == e.Value.OwnerObject)
            {
                // Visibility reports go to IsVisiblePort at once. Unlike color reports, they are
                // neither held back by the start-up window nor staged for the timer.
                if (e.Value.Description == ApRect.PropertyVisible)
                {
                    RuntimeDataPort port = this.GetPort(RectBlockType.IsVisiblePort);
                    if (port != null)
                    {
                        object tempValue = e.Value.Value;
                        port.SetValueFromOwner(this, tempValue);
                    }
                }
                else if (e.Value.Description == ApBasicColorPicker.PropertyColor && !this.IsCommandProcessingDelayed())
                {
                    RuntimeProperty p = e.Value;
                    // A report whose value is not a ProPhotoColor is ignored.
                    if (p.Value is ProPhotoColor tempValue)
                    {
                        // All four flags are set on the staging value, so only CopyColor's
                        // tolerance test decides which channels pendingColor marks as changed.
                        // Several reports before one tick replace each other, and the flags then
                        // describe only the change from the previous report.
                        RectBlockColor temp = default(RectBlockColor);
                        temp.Color = tempValue;
                        temp.RedChanged = true;
                        temp.GreenChanged = true;
                        temp.BlueChanged = true;
                        temp.AlphaChanged = true;

                        RectBlock.CopyColor(ref this.pendingColor, temp);
                    }
                }
            }
        }

        /// <summary>
        /// Determine if block requests to render.
        /// </summary>
        /// <returns>
        /// Requests render.
        /// </returns>
        private bool ShouldRender()
        {
            // The result is true when neither the visible property nor the port exists. The
            // property takes precedence over the port.
            bool shouldRender = true;
            RuntimeBlockProperty<bool> p = this.GetProperty(RectBlockType.VisibleInput.PropertyDescriptor) as RuntimeBlockProperty<bool>;
            if (p != null)
            {
                shouldRender = p.Value;
            }
            else
            {
                // This direct cast throws if a visible input port exists but is not a bool data
                // port.
                RuntimeDataPort<bool> port = (RuntimeDataPort<bool>)this.GetPort(RectBlockType.VisibleInput.PortDescriptor);
                if (port != null)
                {
                    shouldRender = port.CurrentValue;
                }
            }

            return shouldRender;
        }

        /// <summary>
        /// Return a color component as a byte.
        /// </summary>
        /// <param name="value">
        /// Value.
        /// </param>
        /// <returns>
        /// Byte.
        /// </returns>
        private static byte ClampToByte(long value)
        {
            byte result;
            // The range checks keep the byte cast from wrapping. Example: -5 gives 0, 300 gives
            // 255, and 128 stays 128.
            if (value < 0)
            {
                result = 0;
            }
            else if (value > 255)
            {
                result = 255;
            }
            else
            {
                result = (byte)value;
            }

            return result;
        }

        #endregion
    }
}
