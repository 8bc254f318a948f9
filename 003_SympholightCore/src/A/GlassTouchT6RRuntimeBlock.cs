using System.Collections.Generic;
using Torverex.Contracts.Internal.EventArgs;
using Torverex.Devices.Contracts.Internal.Interfaces.EBus;
using SympholightCore.Workflow.Blocks.Endpoints.Model;
using SympholightCore.Workflow.Engine;

// ReSharper disable once CheckNamespace
namespace A
{
    /// <summary>
    /// This class represents the functionality of a GlassTouch T6R device.
    /// </summary>
    internal sealed partial class GlassTouchT6RRuntimeBlock : GlassTouchRuntimeBlock
    {
        #region Constants and Fields

        private readonly RuntimeDataPort<double> _mJogValuePort;
        private readonly RuntimeDataPort<double> _mJogAbsoluteOffsetPort;
        private readonly RuntimeDataPort<double> _mJogIncrementPort;
        private readonly IRuntimeEventOutPort _mJogEnterPort;
        private readonly RuntimeBlockProperty<double> _mMinimumValueProperty;
        private readonly RuntimeBlockProperty<double> _mMaximumValueProperty;

        private RuntimeDataPort<double> _mJogAbsoluteValuePort;
        /// <summary>
        /// The last raw data received from the jog wheel
        /// </summary>
        private uint _mLastRawValue;

        /// <summary>
        /// The absolute offset value
        /// </summary>
        private double _mJogAbsoluteOffset;

        /// <summary>
        /// The last raw value
        /// </summary>
        private double _mLastRawVal;

        /// <summary>
        /// indicates whether or not we are in jog mode
        /// </summary>
        private bool _mIsInJogMode;

        #endregion

        #region Methods

        /// <summary>
        /// Handles a block property change.
        /// </summary>
        /// <param name="pProperty">The changed block property.</param>
        protected override void OnPropertyChanged(RuntimeBlockProperty pProperty)
        {
            // Only the play/pause toggle property is handled here. It swaps the ports of button
            // index 7 without resetting its timers or LED, and every other property goes to the
            // base.
            if (ReferenceEquals(GlassTouchT6RBlock.ButtonPlayPauseIsToggleButton, pProperty.Descriptor))
            {
                const int index = 7;
                var buttonCtx = Buttons[index];
                if (pProperty.Descriptor.Identifier.Equals(buttonCtx.IsToggleButton.Identifier))
                {
                    buttonCtx.IsPressedPort.SetValueFromOwner(this, false);

                    if (buttonCtx.IsToggleButton.Value)
                    {
                        buttonCtx.ShortPushPort = null;
                        buttonCtx.LongPushStartPort = null;
                        buttonCtx.LongPushStopPort = null;
                        buttonCtx.DoublePressPort = null;
                        buttonCtx.ToggleOnPort = (IRuntimeEventOutPort)GetPort(GlassTouchT6RBlock.ButtonPlayPauseToggleOn);
                        buttonCtx.ToggleOffPort = (IRuntimeEventOutPort)GetPort(GlassTouchT6RBlock.ButtonPlayPauseToggleOff);
                    }
                    else
                    {
                        buttonCtx.ShortPushPort = (IRuntimeEventOutPort)GetPort(GlassTouchT6RBlock.ButtonPlayPauseShortPush);
                        buttonCtx.LongPushStartPort = (IRuntimeEventOutPort)GetPort(GlassTouchT6RBlock.ButtonPlayPauseLongPushStart);
                        buttonCtx.LongPushStopPort = (IRuntimeEventOutPort)GetPort(GlassTouchT6RBlock.ButtonPlayPauseLongPushStop);
                        buttonCtx.DoublePressPort = (IRuntimeEventOutPort)GetPort(GlassTouchT6RBlock.ButtonPlayPauseDoublePress);
                        buttonCtx.ToggleOnPort = null;
                        buttonCtx.ToggleOffPort = null;
                    }
                }
            }
            else
            {
                base.OnPropertyChanged(pProperty);
            }
        }

        /// <summary>
        /// Called after a <see cref="RuntimePort"/> has been created.
        /// </summary>
        /// <param name="pPort">The created port.</param>
        /// <remarks>
        /// Your should NOT do port logical stuff here, since port might not be added to the <see cref="RuntimeBlock"/> thereafter.
        /// See member <see cref="RuntimeBlock.OnPortAdded"/> if you need such a callback.
        /// </remarks>
        protected override void OnPortCreated(RuntimePort pPort)
        {
            base.OnPortCreated(pPort);

            // Only the absolute-offset input port is tracked; ports can be created again, so the
            // previous subscription is removed first.
            if (!ReferenceEquals(GlassTouchT6RBlock.PortJogIncrementAbsoluteOffset, pPort.PortDescriptor)) 
                return;
            
            if (_mJogAbsoluteValuePort != null)
            {
                _mJogAbsoluteValuePort.ValueChanged -= OnJogAbsoluteValueChanged;
                _mJogAbsoluteValuePort = null;
            }

            _mJogAbsoluteValuePort = (RuntimeDataPort<double>)pPort;
            _mJogAbsoluteValuePort.ValueChanged += OnJogAbsoluteValueChanged;
        }

        /// <summary>
        /// Called after the <see cref="RuntimeBlock"/> has removed a <see cref="RuntimePort"/>.
        /// </summary>
        /// <param name="pPort">The removed port.</param>
        protected override void OnPortRemoved(RuntimePort pPort)
        {
            base.OnPortRemoved(pPort);

            if (!ReferenceEquals(GlassTouchT6RBlock.PortJogIncrementAbsoluteOffset, pPort.PortDescriptor)) 
                return;
            
            if (_mJogAbsoluteValuePort != null)
            {
                _mJogAbsoluteValuePort.ValueChanged -= OnJogAbsoluteValueChanged;
                _mJogAbsoluteValuePort = null;
            }
        }

        /// <summary>
        /// Handles the <see cref="IEBusEndpoint.JogModified"/> event.
        /// </summary>
        /// <param name="pSender">The source of the event.</param>
        /// <param name="pEventArgs">A <see cref="EBusEndpointEventArgs"/> that contains the event data.</param>
        protected override void OnJogModified(object pSender, EBusEndpointEventArgs pEventArgs)
        {
            base.OnJogModified(pSender, pEventArgs);

            // Repeated identical raw values are ignored, which also stops an unchanged wheel from
            // re-sending increments.
            if (pEventArgs.Data == _mLastRawValue)
                return;

            _mLastRawValue = pEventArgs.Data;
            // The low 7 bits are scaled to 0..100; for example, 64 gives 64/127*100, about 50.39.
            double rawVal = (pEventArgs.Data & 0x7F)/127.0*100.0;
            
            _mJogValuePort.SetValueFromOwner(this, rawVal);

            // Bit 0x80 marks jog mode; mode is true only on the first event after entering it,
            // which is when the enter event fires.
            if ((pEventArgs.Data & 0x80) != 0)
            {
                bool mode = !_mIsInJogMode;
                _mIsInJogMode = true;

                // A NaN last value means there is no reference yet, so the offset starts from the
                // bound absolute value, or from 0 when none is bound.
                if (double.IsNaN(_mLastRawVal))
                {
                    _mLastRawVal = rawVal;
                    _mJogAbsoluteOffset = 0.0;
                    // get the current offset...
                    if (_mJogAbsoluteValuePort != null)
                    {
                        double val;
                        List<RuntimeBlock> dummy;
                        _mJogAbsoluteValuePort.GetValue(null, out val, out dummy);
                        _mJogAbsoluteOffset = val;
                    }
                }


                var diff = (rawVal - _mLastRawVal);
                // A jump of more than 90 is taken as wrap-around of the wheel; for example, going
                // from 95 to 3 gives -92, which becomes +8.
                if (diff > 90.0)
                    diff -= 100.0;
                else if (diff < -90.0)
                    diff += 100.0;
                    
                _mJogAbsoluteOffset += diff;

                SetJogAbsoluteOffsetValue();

                // set the change
                _mJogIncrementPort.SetValueFromOwner(this, diff);

                _mLastRawVal = rawVal;

                // send events
                if (mode)
                    _mJogEnterPort.Trigger(); // => send jog enter event
            }
            else
            {
                // Leaving jog mode keeps _mLastRawVal, so the next jog continues from that
                // reference.
                _mIsInJogMode = false;
            }
        }

        /// <summary>
        /// Determines the button index by returning a bitcode from a specific bit.
        /// </summary>
        /// <param name="pKeyBit">The key's bit.</param>
        /// <returns>The index of the button.</returns>
        protected override int GetButtonIndex(int pKeyBit)
        {
            var index = base.GetButtonIndex(pKeyBit);

            // 0x2000 is the play/pause key, which shares index 7 with the key bit the base maps to
            // 0x80.
            if (index == -1 && pKeyBit == 0x2000)
            {
                index = 7;
            }

            return index;
        }

        /// <summary>
        /// Takes over the absolute offset when the bound absolute value changes.
        /// </summary>
        /// <param name="pSender">The source of the event.</param>
        /// <param name="pEventArgs">The event data.</param>
        private void OnJogAbsoluteValueChanged(object pSender, ValueChangedEventArgs<object> pEventArgs)
        {
            if (_mJogAbsoluteValuePort != null)
            {
                double val;
                List<RuntimeBlock> dummy;
                _mJogAbsoluteValuePort.GetValue(null, out val, out dummy);
                // An external value replaces the accumulated offset and is clamped right away.
                _mJogAbsoluteOffset = val;
                SetJogAbsoluteOffsetValue();
            }
        }

        /// <summary>
        /// Limits the absolute offset to the configured range and writes it to its port.
        /// </summary>
        private void SetJogAbsoluteOffsetValue()
        {
            // The lower bound is checked first; if the minimum is greater than the maximum, the
            // offset ends at the minimum only when it is below it.
            if (_mJogAbsoluteOffset < _mMinimumValueProperty.Value)
            {
                _mJogAbsoluteOffset = _mMinimumValueProperty.Value;
            }
            else if (_mJogAbsoluteOffset > _mMaximumValueProperty.Value)
            {
                _mJogAbsoluteOffset = _mMaximumValueProperty.Value;
            }

            _mJogAbsoluteOffsetPort.SetValueFromOwner(this, _mJogAbsoluteOffset);
        }

        #endregion
    }
}
