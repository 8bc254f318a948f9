using System;
using System.Collections.Generic;
using Torverex.Base.Utils;
using Torverex.Devices.Contracts.Internal.DeviceManagement;
using Torverex.Devices.Contracts.Internal.Interfaces.EBus;
using SympholightCore.Workflow.Blocks.Endpoints.Model;
using SympholightCore.Workflow.Engine;
using SympholightCore.Workflow.Model;

// ReSharper disable once CheckNamespace
namespace A
{
    /// <summary>
    /// This is an abstract base class for glass touch button blocks.
    /// </summary>
    internal abstract partial class GlassTouchRuntimeBlock : SympholightCore.Workflow.LiveDeviceSwitchRuntimeBlock
    {
        #region Constants and Fields

        /// <summary>
        /// Time span in which a LED change without beep is turned into a LED change with beep.
        /// </summary>
        private const long DebounceBuzzerMicros = 5000L;

        /// <summary>
        /// Time span in which repeated key events are ignored.
        /// </summary>
        private const long KeyDebounceMicros = 10000L;

        /// <summary>
        /// Time span for detecting a double press and for showing the LED after a short push.
        /// </summary>
        private const long DoublePressMicros = 500000L;

        /// <summary>
        /// The contexts of the buttons.
        /// </summary>
        protected readonly List<ButtonContext> Buttons;

        private static long _mSharedCounter;

        /// <summary>
        /// The LED states sent to the device.
        /// </summary>
        private readonly EBusLedState[] _mLedStates;

        /// <summary>
        /// The time of the last beep.
        /// </summary>
        private long _mLastBeepTime;

        /// <summary>
        /// Indicates whether the user should be informed by a beep if the state of a toggle button changes.
        /// </summary>
        private bool _mBeepOnChange;

        /// <summary>
        /// The long push threshold in microseconds.
        /// </summary>
        private long _mLongPushThreshold;

        /// <summary>
        /// The current target endpoint.
        /// </summary>
        protected IEBusEndpoint CurrentEndpoint;

        #endregion

        #region Public Methods and Operators

        /// <summary>
        /// Calls the base <see cref="RuntimeBlock.OnDestroy"/> method and finalizes the current instance.
        /// </summary>
        protected override void OnDestroy()
        {
            base.OnDestroy();
            UnregisterEndpoint(CurrentEndpoint);
        }

        /// <summary>
        /// Sets the LED state of a specific glass touch button.
        /// </summary>
        /// <param name="pIndex">The index of the button.</param>
        /// <param name="pLedState">The LED state to set.</param>
        /// <param name="pBeepOnChange">Indicates whether a beep should sound when the LED state is updated.</param>
        protected void SetLedState(int pIndex, EBusLedState pLedState, bool pBeepOnChange)
        {
            // Debounce quick changes
            var now = HighResolutionCounter.Microseconds;
            // A change without beep that lands within 5 ms of the last beep is promoted to a
            // beeping change, so a quick follow-up write does not clear the buzzer slot before the
            // beep is heard.
            if (!pBeepOnChange && now - _mLastBeepTime < DebounceBuzzerMicros)
            {
                pBeepOnChange = true;
            }
            else if (pBeepOnChange)
            {
                // Only real beep requests restart the window; promoted changes do not extend it.
                _mLastBeepTime = now;
            }

            // pIndex is used directly as an array index, so it must stay within the LED state
            // array.
            _mLedStates[pIndex] = pLedState;
            // Slot 31 carries the buzzer request rather than a button LED, and every LED update
            // rewrites it, so it is cleared again by the next change made without a beep.
            _mLedStates[31] = pBeepOnChange ? EBusLedState.On : EBusLedState.Off;
            // The whole array is sent each time, so every button's last known state is repeated
            // along with the changed one.
            CurrentEndpoint?.SetLedState(_mLedStates);
        }
        
        #endregion

        #region Methods

        /// <summary>
        /// Executes the block.
        /// </summary>
        /// <param name="initiator"></param>
        /// <param name="initiatorDescriptor"></param>
        /// <param name="remoteInitiator"></param>
        /// <param name="waitingForBlocks"></param>
        /// <param name="blockRequestedReschedule"></param>
        /// <returns><c>true</c> if synchronous.</returns>
        protected override bool RunInternal(object initiator, object initiatorDescriptor, RuntimePort remoteInitiator, out List<RuntimeBlock> waitingForBlocks, ref bool blockRequestedReschedule)
        {
            // This block never waits on other blocks.
            waitingForBlocks = null;

            // Port identity is checked by reference against the descriptor, not by name.
            if (ReferenceEquals(initiatorDescriptor, GlassTouchBlock.LedOnOffState))
            {
                // Set the first LED based on initiating port

                var port = (RuntimeDataPort<long>)initiator;
                // The long port value is cast straight to the LED enum; values outside the enum
                // are passed on unchanged.
                SetLedState(0, (EBusLedState)(int)port.CurrentValue, false);
            }
            else if (ReferenceEquals(initiatorDescriptor, GlassTouchBlock.BeepOnce))
            {
                // Sound a short beep

                _mLastBeepTime = HighResolutionCounter.Microseconds;
                // The beep goes out through the buzzer slot of the LED array, and the beep time is
                // refreshed so that LED changes within the next 5 ms keep the buzzer on.
                _mLedStates[31] = EBusLedState.On;

                CurrentEndpoint?.SetLedState(_mLedStates);
            }
            else
            {
                // One of the LED bindings is probably connected, let's check them

                for (int i = 1; i < Buttons.Count; i++)
                {
                    RuntimeDataPort<long> lRuntimeDataPort = Buttons[i].LedStatePort;

                    // Buttons without a bound LED state port, or whose port did not start this
                    // run, are skipped; the first match ends the search.
                    if (lRuntimeDataPort == null || !ReferenceEquals(initiator, lRuntimeDataPort))
                        continue;

                    SetLedState(i, (EBusLedState)(int)lRuntimeDataPort.CurrentValue, false);
                    break;
                }
            }

            // Always reports synchronous completion.
            return true;
        }

        /// <summary>
        /// Handles a block property change.
        /// </summary>
        /// <param name="pProperty">The changed block property.</param>
        protected override void OnPropertyChanged(RuntimeBlockProperty pProperty)
        {
            base.OnPropertyChanged(pProperty);

            // Block-wide properties are matched by descriptor reference; per-button properties are
            // matched below by identifier.
            if (ReferenceEquals(GlassTouchBlock.BeepOnChange, pProperty.Descriptor))
            {
                var prop = (RuntimeBlockProperty<bool>)pProperty;
                _mBeepOnChange = prop.Value;
            }
            else if (ReferenceEquals(GlassTouchBlock.LongPushThreshold, pProperty.Descriptor))
            {
                var prop = (RuntimeBlockProperty<long>)pProperty;
                // The threshold is configured in milliseconds and stored in microseconds, and
                // negative values are clamped to zero; for example 800 becomes 800000, and -5
                // becomes 0.
                _mLongPushThreshold = Math.Max(0L, prop.Value*1000L);
            }
            else
            {
                // One of the button ports might have changed

                for (int i = 0; i < Buttons.Count; i++)
                {
                    var buttonCtx = Buttons[i];

                    if (pProperty.Descriptor.Identifier.Equals(buttonCtx.IsToggleButton.Identifier))
                    {
                        string index = i.ToString();
                        // Switching between toggle and push mode resets the pressed state and any
                        // pending timers, so no event from the old mode fires afterwards.
                        buttonCtx.IsPressedPort.SetValueFromOwner(this, false);
                        buttonCtx.ShortPushTime = 0;
                        buttonCtx.LongPushTime = 0;

                        if (buttonCtx.IsToggleButton.Value)
                        {
                            // A toggle button only raises toggle events, so the push ports are
                            // cleared and the timer handler and key handlers never fire them.
                            buttonCtx.ShortPushPort = null;
                            buttonCtx.LongPushStartPort = null;
                            buttonCtx.LongPushStopPort = null;
                            buttonCtx.DoublePressPort = null;
                            buttonCtx.ToggleOnPort = (IRuntimeEventOutPort)GetPort(GlassTouchBlock.GetButtonToggleOnIdentifier(index));
                            buttonCtx.ToggleOffPort = (IRuntimeEventOutPort)GetPort(GlassTouchBlock.GetButtonToggleOffIdentifier(index));
                            // The LED is left as it was in toggle mode; only push mode forces it
                            // off below.
                            break;
                        }

                        buttonCtx.ShortPushPort = (IRuntimeEventOutPort)GetPort(GlassTouchBlock.GetButtonShortPushIdentifier(index));
                        buttonCtx.LongPushStartPort = (IRuntimeEventOutPort)GetPort(GlassTouchBlock.GetButtonLongPushStartIdentifier(index));
                        buttonCtx.LongPushStopPort = (IRuntimeEventOutPort)GetPort(GlassTouchBlock.GetButtonLongPushStopIdentifier(index));
                        buttonCtx.DoublePressPort = (IRuntimeEventOutPort)GetPort(GlassTouchBlock.GetButtonDoublePressIdentifier(index));
                        buttonCtx.ToggleOnPort = null;
                        buttonCtx.ToggleOffPort = null;

                        // The LED is forced off so that it matches the reset pressed state.
                        SetLedState(i, EBusLedState.Off, false);
                        break;
                    }

                    if (pProperty.Descriptor.Identifier.Equals(buttonCtx.LedRepresentsInternalState.Identifier))
                    {
                        if (buttonCtx.LedRepresentsInternalState.Value)
                        {
                            // When the LED follows the internal state, it is set to the current
                            // pressed value at once and the external LED binding is dropped.
                            SetLedState(i, buttonCtx.IsPressedPort.CurrentValue
                                                   ? EBusLedState.On
                                                   : EBusLedState.Off, false);
                            buttonCtx.LedStatePort = null;
                        }
                        else
                        {
                            // The external binding port may not exist; in that case the LED falls
                            // back to off.
                            buttonCtx.LedStatePort = (RuntimeDataPort<long>)GetPort(GlassTouchBlock.GetLedStateIdentifier(i.ToString()));

                            if (buttonCtx.LedStatePort != null)
                            {
                                SetLedState(i, (EBusLedState)(int)buttonCtx.LedStatePort.CurrentValue, false);
                            }
                            else
                            {
                                SetLedState(i, EBusLedState.Off, false);
                            }
                        }

                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Called after the target device of the <see cref="RuntimeBlock"/> has changed.
        /// </summary>
        /// <param name="pOldDevice"></param>
        /// <param name="pNewDevice"></param>
        protected override void OnLiveDeviceChanged(ILiveDevice pOldDevice, ILiveDevice pNewDevice)
        {
            base.OnLiveDeviceChanged(pOldDevice, pNewDevice);

            var oldDevice = pOldDevice as IEBusEndpoint;
            // Handlers must come off the old device before the new one is taken, so no key events
            // from the old device reach this block.
            UnregisterEndpoint(oldDevice);

            CurrentEndpoint = pNewDevice as IEBusEndpoint;

            // The buzzer slot is cleared before the stored LED states are pushed to the new
            // device, so switching devices never beeps.
            _mLedStates[31] = EBusLedState.Off;
            CurrentEndpoint?.SetLedState(_mLedStates);
            // Registering removes any existing subscription first, so repeated calls never double
            // the handlers.
            RegisterEndpoint(CurrentEndpoint);
        }

        /// <summary>
        /// Called after <see cref="TargetId"/> has been changed to a new value.
        /// </summary>
        /// <param name="pNewTargetId">The new value of <see cref="TargetId"/>.</param>
        /// <param name="pOldTargetId">The old value of <see cref="TargetId"/>.</param>
        protected override void OnTargetIdChanged(string pNewTargetId, string pOldTargetId)
        {
            // Unregister before the base call, because the base may resolve a different device and
            // CurrentEndpoint would then no longer point at the one holding the handlers.
            UnregisterEndpoint(CurrentEndpoint);
            base.OnTargetIdChanged(pNewTargetId, pOldTargetId);

            CurrentEndpoint = SourceDevice?.LiveDevice as IEBusEndpoint;

            _mLedStates[31] = EBusLedState.Off;
            CurrentEndpoint?.SetLedState(_mLedStates);
            RegisterEndpoint(CurrentEndpoint);
        }

        /// <summary>
        /// Called after <see cref="TargetId"/> has been validated and after the target device has been resolved or re-resolved.
        /// </summary>
        /// <param name="pIsTargetValid">Is <c>true</c> if the target is valid.</param>
        protected override void OnIsTargetValidChanged(bool pIsTargetValid)
        {
            base.OnIsTargetValidChanged(pIsTargetValid);

            if (pIsTargetValid)
            {
                CurrentEndpoint = SourceDevice?.LiveDevice as IEBusEndpoint;

                _mLedStates[31] = EBusLedState.Off;
                CurrentEndpoint?.SetLedState(_mLedStates);
                RegisterEndpoint(CurrentEndpoint);

                return;
            }

            // An invalid target drops both the subscriptions and the endpoint, so LED writes
            // become no-ops until the target is valid again.
            UnregisterEndpoint(CurrentEndpoint);

            CurrentEndpoint = null;
        }

        /// <summary>
        ///   Handles the <see cref="RuntimeBlock.TimerElapsed" /> event.
        /// </summary>
        /// <param name="pEventTimeInMicros">
        ///   The participant time when the timer elapsed.
        /// </param>
        protected override void OnTimerElapsed(long pEventTimeInMicros)
        {
            base.OnTimerElapsed(pEventTimeInMicros);

            for (int i = 0; i < Buttons.Count; i++)
            {
                var buttonCtx = Buttons[i];

                // Long push: Send the long push start event while the button is still held.
                if (buttonCtx.LastPressTime > buttonCtx.LastReleaseTime && buttonCtx.LongPushTime > 0 && buttonCtx.LongPushTime <= pEventTimeInMicros)
                {
                    buttonCtx.ShortPushTime = 0;
                    buttonCtx.LongPushTime = 0;
                    // Only set when long push is enabled, and toggle mode clears LongPushTime, so
                    // this port is expected to be non-null here.
                    buttonCtx.LongPushStartPort.Trigger();
                    buttonCtx.IsLongPushActive = true;
                }
                // Short pushed: Send OnShortPush event after button release.
                else if (buttonCtx.LastPressTime < buttonCtx.LastReleaseTime && buttonCtx.ShortPushTime > 0 && buttonCtx.ShortPushTime < pEventTimeInMicros)
                {
                    buttonCtx.ShortPushTime = 0;
                    buttonCtx.ShortPushPort?.Trigger();
                }

                // Switch the LED off again
                if (buttonCtx.LastPressTime < buttonCtx.LastReleaseTime && buttonCtx.LedOffTime > 0 && buttonCtx.LedOffTime < pEventTimeInMicros)
                {
                    SetLedState(i, EBusLedState.Off, false);
                    buttonCtx.LedOffTime = 0;
                }
            }
        }

        /// <summary>
        /// Called after a key of the device has been pressed.
        /// </summary>
        /// <param name="pSender">The source of the event.</param>
        /// <param name="pEventArgs">A <see cref="EBusEndpointEventArgs"/> that contains the event data.</param>
        protected virtual void OnKeyPressed(object pSender, EBusEndpointEventArgs pEventArgs)
        {
        }

        /// <summary>
        /// Called after a key of the device has been released.
        /// </summary>
        /// <param name="pSender">The source of the event.</param>
        /// <param name="pEventArgs">A <see cref="EBusEndpointEventArgs"/> that contains the event data.</param>
        protected virtual void OnKeyReleased(object pSender, EBusEndpointEventArgs pEventArgs)
        {
        }

        /// <summary>
        /// Handles the <see cref="IEBusEndpoint.JogModified"/> event.
        /// </summary>
        /// <param name="pSender">The source of the event.</param>
        /// <param name="pEventArgs">A <see cref="EBusEndpointEventArgs"/> that contains the event data.</param>
        protected virtual void OnJogModified(object pSender, EBusEndpointEventArgs pEventArgs)
        {
        }

        /// <summary>
        /// Determines the button index by returning a bitcode from a specific bit.
        /// </summary>
        /// <param name="pKeyBit">The key's bit.</param>
        /// <returns>The index of the button.</returns>
        protected virtual int GetButtonIndex(int pKeyBit)
        {
            switch (pKeyBit)
            {
                case 0x01:
                    return 0;

                case 0x02:
                    return 1;

                case 0x04:
                    return 2;

                case 0x08:
                    return 3;

                case 0x10:
                    return 4;

                case 0x20:
                    return 5;

                case 0x40:
                    return 6;

                default:
                    return -1;
            }
        }

        /// <summary>
        /// Handles the <see cref="IEBusEndpoint.KeyPressed"/> event.
        /// </summary>
        /// <param name="pSender">The source of the event.</param>
        /// <param name="pEventArgs">A <see cref="EBusEndpointEventArgs"/> that contains the event data.</param>
        private void HandleKeyPressed(object pSender, EBusEndpointEventArgs pEventArgs)
        {
            int buttonIndex = GetButtonIndex((int)pEventArgs.Data);
            // Events are dropped while the block is disabled or when the key is not mapped.
            if (!Enabled || buttonIndex == -1)
                return;

            var buttonCtx = Buttons[buttonIndex];
            long now = HighResolutionCounter.Microseconds;

            // Ignore bouncing and presses without a release in between
            if (now - buttonCtx.LastPressTime < KeyDebounceMicros || buttonCtx.LastPressTime > buttonCtx.LastReleaseTime)
                return;

            bool ledFollowsState = buttonCtx.LedRepresentsInternalState.Value;

            if (buttonCtx.IsToggleButton.Value)
            {
                buttonCtx.LastPressTime = now;
                // Each accepted press flips the toggle state; releases do not change it.
                buttonCtx.IsPressedPort.SetValueFromOwner(this, !buttonCtx.IsPressedPort.CurrentValue);

                if (buttonCtx.IsPressedPort.CurrentValue)
                {
                    if (ledFollowsState)
                        SetLedState(buttonIndex, EBusLedState.On, _mBeepOnChange);

                    // Toggle mode sets these ports, so they are expected to be non-null here.
                    buttonCtx.ToggleOnPort.Trigger();
                }
                else
                {
                    if (ledFollowsState)
                        SetLedState(buttonIndex, EBusLedState.Off, _mBeepOnChange);

                    buttonCtx.ToggleOffPort.Trigger();
                }
            }
            else
            {
                // A hidden double-press port disables double-press detection; a missing attribute
                // counts as enabled.
                var doublePressHidden = buttonCtx.DoublePressPort?.GetAttribute(PortHiddenAttribute.AttributeID) as PortHiddenAttribute;
                bool doublePressEnabled = doublePressHidden == null || !doublePressHidden.Hidden;
                // Two presses less than 500 ms apart form a double press; for example, presses at
                // 1000000 µs and 1300000 µs give 300000, which is under the limit.
                bool isDoublePress = doublePressEnabled && now - buttonCtx.LastPressTime < DoublePressMicros;

                buttonCtx.LastPressTime = now;
                buttonCtx.IsPressedPort.SetValueFromOwner(this, true);

                // On a double press the LED is left as the first press set it, and it is then
                // switched off by the LedOffTime set below.
                if (!isDoublePress && ledFollowsState)
                    SetLedState(buttonIndex, EBusLedState.On, _mBeepOnChange);

                if (isDoublePress)
                {
                    // Resetting LastPressTime to 0 stops a third quick press from counting as
                    // another double press, and clearing the timers cancels the pending short and
                    // long push of the first press.
                    buttonCtx.LastPressTime = 0;
                    buttonCtx.LastReleaseTime = 0;
                    buttonCtx.ShortPushTime = 0;
                    buttonCtx.LongPushTime = 0;
                    buttonCtx.IsLongPushActive = false;
                    buttonCtx.DoublePressPort?.Trigger();
                    buttonCtx.LedOffTime = ledFollowsState ? now + DoublePressMicros : 0L;
                }
                else
                {
                    var longPushHidden = buttonCtx.LongPushStartPort?.GetAttribute(PortHiddenAttribute.AttributeID) as PortHiddenAttribute;
                    bool longPushEnabled = longPushHidden == null || !longPushHidden.Hidden;
                    var shortPushHidden = buttonCtx.ShortPushPort?.GetAttribute(PortHiddenAttribute.AttributeID) as PortHiddenAttribute;
                    bool shortPushEnabled = shortPushHidden == null || !shortPushHidden.Hidden;

                    buttonCtx.IsLongPushActive = false;

                    // A pending short push is sent before the new push is handled
                    if (shortPushEnabled && buttonCtx.ShortPushTime != 0)
                        buttonCtx.ShortPushPort?.Trigger();

                    // With neither long push nor double press there is nothing to wait for, so the
                    // short push fires on the press itself.
                    if (!longPushEnabled && !doublePressEnabled)
                    {
                        buttonCtx.LedOffTime = ledFollowsState ? now + DoublePressMicros : 0L;
                        buttonCtx.ShortPushPort?.Trigger();
                    }
                    else if (!shortPushEnabled && !doublePressEnabled)
                    {
                        buttonCtx.LongPushStartPort?.Trigger();
                        buttonCtx.IsLongPushActive = true;
                    }
                    else
                    {
                        if (shortPushEnabled)
                        {
                            // The short push is held back for the double-press window, so a second
                            // press can still replace it.
                            buttonCtx.ShortPushTime = now + DoublePressMicros;
                            buttonCtx.LedOffTime = ledFollowsState ? now + DoublePressMicros : 0L;
                        }

                        if (longPushEnabled)
                            buttonCtx.LongPushTime = now + _mLongPushThreshold;
                    }
                }
            }

            // Subclass hooks run only for presses that were accepted, not for debounced or ignored
            // ones.
            OnKeyPressed(pSender, pEventArgs);
        }

        /// <summary>
        /// Handles the <see cref="IEBusEndpoint.KeyReleased"/> event.
        /// </summary>
        /// <param name="pSender">The source of the event.</param>
        /// <param name="pEventArgs">A <see cref="EBusEndpointEventArgs"/> that contains the event data.</param>
        private void HandleKeyReleased(object pSender, EBusEndpointEventArgs pEventArgs)
        {
            int buttonIndex = GetButtonIndex((int)pEventArgs.Data);
            if (!Enabled || buttonIndex == -1)
                return;

            var buttonCtx = Buttons[buttonIndex];
            long now = HighResolutionCounter.Microseconds;

            // Ignore bouncing and releases without a press in between
            if (now - buttonCtx.LastReleaseTime < KeyDebounceMicros || buttonCtx.LastPressTime < buttonCtx.LastReleaseTime)
                return;

            buttonCtx.LastReleaseTime = now;

            // Toggle buttons keep their state on release.
            if (!buttonCtx.IsToggleButton.Value)
            {
                buttonCtx.IsPressedPort.SetValueFromOwner(this, false);

                if (buttonCtx.IsLongPushActive)
                {
                    // Ending a long push also clears any pending LED-off and short push timers, so
                    // nothing more fires for this press.
                    SetLedState(buttonIndex, EBusLedState.Off, false);
                    buttonCtx.ShortPushTime = 0;
                    buttonCtx.LongPushTime = 0;
                    buttonCtx.LedOffTime = 0;
                    buttonCtx.IsLongPushActive = false;
                    buttonCtx.LongPushStopPort?.Trigger();
                }
            }

            OnKeyReleased(pSender, pEventArgs);
        }

        /// <summary>
        /// Handles the <see cref="IEBusEndpoint.JogModified"/> event.
        /// </summary>
        /// <param name="pSender">The source of the event.</param>
        /// <param name="pEventArgs">A <see cref="EBusEndpointEventArgs"/> that contains the event data.</param>
        private void HandleJogModified(object pSender, EBusEndpointEventArgs pEventArgs)
        {
            if (Enabled)
            {
                OnJogModified(pSender, pEventArgs);
            }
        }

        /// <summary>
        /// Adds the event handlers to a device.
        /// </summary>
        /// <param name="pEndpoint">The <see cref="IEBusEndpoint"/> to register.</param>
        private void RegisterEndpoint(IEBusEndpoint pEndpoint)
        {
            // Unsubscribing first makes registration idempotent; removing a handler that was never
            // added has no effect.
            UnregisterEndpoint(pEndpoint);

            if (pEndpoint != null)
            {
                pEndpoint.KeyPressed += HandleKeyPressed;
                pEndpoint.KeyReleased += HandleKeyReleased;
                pEndpoint.JogModified += HandleJogModified;
            }
        }

        /// <summary>
        /// Removes the event handlers from a device.
        /// </summary>
        /// <param name="pEndpoint">The <see cref="IEBusEndpoint"/> to unregister.</param>
        private void UnregisterEndpoint(IEBusEndpoint pEndpoint)
        {
            if (pEndpoint != null)
            {
                pEndpoint.KeyPressed -= HandleKeyPressed;
                pEndpoint.KeyReleased -= HandleKeyReleased;
                pEndpoint.JogModified -= HandleJogModified;
            }
        }

        #endregion

        #region Nested Types

        /// <summary>
        /// Holds the ports, properties and timing state of a single button.
        /// </summary>
        protected class ButtonContext
        {
            public RuntimeDataPort<long> LedStatePort;
            public RuntimeDataPort<bool> IsPressedPort;
            public IRuntimeEventOutPort ShortPushPort;
            public IRuntimeEventOutPort LongPushStartPort;
            public IRuntimeEventOutPort LongPushStopPort;
            public IRuntimeEventOutPort DoublePressPort;
            public IRuntimeEventOutPort ToggleOnPort;
            public IRuntimeEventOutPort ToggleOffPort;
            public RuntimeBlockProperty<bool> IsToggleButton;
            public RuntimeBlockProperty<bool> LedRepresentsInternalState;
            public long LastPressTime;
            public long LastReleaseTime;
            public long ShortPushTime;
            public long LongPushTime;
            public long LedOffTime;
            public bool IsLongPushActive;
        }

        #endregion
    }
}
