/*
 * Ramps a numeric output between a minimum and a maximum over a fade time, one step per timer tick
 * while a fade runs. Minimum, maximum, fade time and an external sync value may arrive as
 * properties or ports; every route ends in the Set methods, which keep the bounds ordered and
 * recompute the step. RunInternal maps trigger ports, filtered by the chosen trigger port set,
 * onto FadeUpInternal, FadeDownInternal and StopFadeInternal, and OnTimerElapsed advances the
 * value. _cFadeMode is the running direction and _currentFadeMode the direction last stopped,
 * which the toggle event uses to alternate.
 */
using System;
using System.Collections.Generic;
using SympholightCore.Properties;
using SympholightCore.Workflow.Blocks.Misc.Model;
using SympholightCore.Workflow.Engine;

namespace SympholightCore.Workflow.Blocks.Misc.Engine
{
    using Math = System.Math;

    internal sealed partial class TimeFadeRuntimeBlockWotKeyframes : RuntimeBlock
    {
        /// <summary>
        /// Direction of a fade; STILL means no fade is running.
        /// </summary>
        private enum FadeMode
        {
            STILL,
            UP,
            DOWN
        }

        /// <summary>
        /// Selects which trigger ports RunInternal obeys: the bool data ports, the dedicated
        /// up/down/pause events, the single toggle event, or all of them.
        /// </summary>
        private readonly RuntimeBlockProperty<FadeTriggerPortSet> _eventAndConditionsPorts;
        /// <summary>
        /// What a repeated trigger in the running direction does: keep fading, pause, or jump to
        /// the end bound.
        /// </summary>
        private readonly RuntimeBlockProperty<FadeRetriggerBehavior> _retriggerBehavior;
        /// <summary>
        /// What a trigger in the opposite direction does while fading: ignore it, pause, or
        /// reverse.
        /// </summary>
        private readonly RuntimeBlockProperty<FadeToOppositeDirectionBehavior> _oppositeDirectionBehavior;
        private readonly RuntimeDataPort<Boolean> _fadeUpBoolInPort;
        private readonly RuntimeDataPort<Boolean> _fadeDownBoolInPort;
        private readonly RuntimeDataPort<Boolean> _fadeUpBoolOutPort;
        private readonly RuntimeDataPort<Boolean> _fadeDownBoolOutPort;
        private readonly RuntimeEventOutPort _fadeUpStoppedEventPort;
        private readonly RuntimeEventOutPort _fadeDownStoppedEventPort;
        /// <summary>
        /// Receives the current value; the inverted port receives its mirror, min + max - value.
        /// </summary>
        private readonly RuntimeDataPort _currentValueOutPort;
        private readonly RuntimeDataPort _invCurrentValueOutPort;

        public TimeFadeRuntimeBlockWotKeyframes(RuntimeWorkflowModel owner, INotifyInitialized notifyInitialized, SympholightCore.Workflow.Model.IBlockType type, Guid blockId,
            Object designTimeBlockIdentifier, SympholightCore.Workflow.Model.WorkflowScheduleModes scheduleMode, Guid scheduleInstance, string targetId)
            : base(owner, notifyInitialized, type, blockId, designTimeBlockIdentifier, scheduleMode, scheduleInstance, targetId)
        {
            // Only the trigger settings and the fixed ports are fetched here. The min, max, time
            // and sync inputs reach the block through the created and changed callbacks below.
            _eventAndConditionsPorts = (RuntimeBlockProperty<FadeTriggerPortSet>)GetProperty(TimeFadeBlock.TriggerPortSetProperty);
            _retriggerBehavior = (RuntimeBlockProperty<FadeRetriggerBehavior>)GetProperty(TimeFadeBlock.RetriggerBehaviorProperty);
            _oppositeDirectionBehavior = (RuntimeBlockProperty<FadeToOppositeDirectionBehavior>)GetProperty(TimeFadeBlock.FadeToOppositeDirectionBehaviorProperty);
            _fadeUpBoolInPort = GetPort<Boolean, Boolean>(TimeFadeBlock.FadeUpBoolInPort);
            _fadeDownBoolInPort = GetPort<Boolean, Boolean>(TimeFadeBlock.FadeDownBoolInPort);
            _fadeUpBoolOutPort = GetPort<Boolean, Boolean>(TimeFadeBlock.IsFadingUpPort);
            _fadeDownBoolOutPort = GetPort<Boolean, Boolean>(TimeFadeBlock.IsFadingDownPort);
            // The stopped event ports are triggered only from StopFadeInternal.
            _fadeUpStoppedEventPort = (RuntimeEventOutPort)GetPort(TimeFadeBlock.FadeUpStoppedEventPort);
            _fadeDownStoppedEventPort = (RuntimeEventOutPort)GetPort(TimeFadeBlock.FadeDownStoppedEventPort);
            _currentValueOutPort = GetPort(TimeFadeBlock.ResultValuePort) as RuntimeDataPort;
            _invCurrentValueOutPort = GetPort(TimeFadeBlock.InvertedResultValuePort) as RuntimeDataPort;
        }

        /// <summary>
        /// Both bounds start at 0, so a positive minimum delivered before any maximum is refused by
        /// SetMinValue and stays 0 until it is set again.
        /// </summary>
        private double _minValue;
        private double _maxValue;
        private double _timeValue;
        /// <summary>
        /// Value restored on reset and on enabling. Only the external sync input changes it, and it
        /// starts at 0.
        /// </summary>
        private double _midValue;
        /// <summary>
        /// Running direction that OnTimerElapsed follows.
        /// </summary>
        private FadeMode _cFadeMode = FadeMode.STILL;
        /// <summary>
        /// Direction of the last fade that was stopped, or the direction a fade request found
        /// already at its end bound; the single toggle event reads it to choose the next direction.
        /// </summary>
        private FadeMode _currentFadeMode = FadeMode.STILL;

        /// <summary>
        /// Amount added or removed per timer tick, set by CalculateStepSize.
        /// </summary>
        private double _stepSize;
        private double _currentValue;

        /// <summary>
        /// Interchangeable inputs can be properties. When one is created, its initial value goes
        /// through the same non-throwing setters, so a value that breaks the bound order is dropped
        /// silently.
        /// </summary>
        protected override void OnPropertyCreated(RuntimeBlockProperty property)
        {
            base.OnPropertyCreated(property);
            if (property.Descriptor.Identifier == TimeFadeBlock.MinValueInterchangeableInput.PropertyDescriptor.Identifier)
            {
                this.SetMinValue(((RuntimeBlockProperty<Double>)property).Value);
            }
            else if (property.Descriptor.Identifier == TimeFadeBlock.MaxValueInterchangeableInput.PropertyDescriptor.Identifier)
            {
                this.SetMaxValue(((RuntimeBlockProperty<Double>)property).Value);
            }
            else if (property.Descriptor.Identifier == TimeFadeBlock.FadeTimeInterchangeableInput.PropertyDescriptor.Identifier)
            {
                this.SetTimeValue(((RuntimeBlockProperty<Double>)property).Value);
            }
            else if (property.Descriptor.Identifier == TimeFadeBlock.ExternalValueInterchangeableInput.PropertyDescriptor.Identifier)
            {
                this.SetSynchronizedValue(((RuntimeBlockProperty<Double>)property).Value);
            }
        }

        /// <summary>
        /// Same routing as OnPropertyCreated for later property edits; invalid values are ignored
        /// rather than raising an error.
        /// </summary>
        protected override void OnPropertyChanged(RuntimeBlockProperty property)
        {
            base.OnPropertyChanged(property);
            if (property.Descriptor.Identifier == TimeFadeBlock.MinValueInterchangeableInput.PropertyDescriptor.Identifier)
            {
                this.SetMinValue(((RuntimeBlockProperty<Double>)property).Value);
            }
            else if (property.Descriptor.Identifier == TimeFadeBlock.MaxValueInterchangeableInput.PropertyDescriptor.Identifier)
            {
                this.SetMaxValue(((RuntimeBlockProperty<Double>)property).Value);
            }
            else if (property.Descriptor.Identifier == TimeFadeBlock.FadeTimeInterchangeableInput.PropertyDescriptor.Identifier)
            {
                this.SetTimeValue(((RuntimeBlockProperty<Double>)property).Value);
            }
            else if (property.Descriptor.Identifier == TimeFadeBlock.ExternalValueInterchangeableInput.PropertyDescriptor.Identifier)
            {
                this.SetSynchronizedValue(((RuntimeBlockProperty<Double>)property).Value);
            }
        }

        /// <summary>
        /// When an interchangeable input is a port instead, its current value at creation is
        /// applied the same way, without throwing.
        /// </summary>
        protected override void OnPortCreated(RuntimePort port)
        {
            base.OnPortCreated(port);
            if (port.PortDescriptor.Identifier == TimeFadeBlock.MinValueInterchangeableInput.PortDescriptor.Identifier)
            {
                this.SetMinValue(((RuntimeDataPort<Double>)port).CurrentValue);
            }
            else if (port.PortDescriptor.Identifier == TimeFadeBlock.MaxValueInterchangeableInput.PortDescriptor.Identifier)
            {
                this.SetMaxValue(((RuntimeDataPort<Double>)port).CurrentValue);
            }
            else if (port.PortDescriptor.Identifier == TimeFadeBlock.FadeTimeInterchangeableInput.PortDescriptor.Identifier)
            {
                this.SetTimeValue(((RuntimeDataPort<Double>)port).CurrentValue);
            }
            else if (port.PortDescriptor.Identifier == TimeFadeBlock.ExternalValueInterchangeableInput.PortDescriptor.Identifier)
            {
                this.SetSynchronizedValue(((RuntimeDataPort<Double>)port).CurrentValue);
            }
        }

        /// <summary>
        /// Dispatches on the descriptor of whatever started the run, and always returns true with
        /// nothing to wait for. Port values arriving here use the throwing setters, so an
        /// out-of-order minimum or maximum, or a non-positive time, throws ArgumentException; the
        /// sync value is clamped instead.
        /// </summary>
        protected override Boolean RunInternal(Object initiator, Object initiatorDescriptor, RuntimePort remoteInitiator,
                                               out List<RuntimeBlock> waitingForBlocks, ref Boolean blockRequestedReschedule)
        {
            waitingForBlocks = null;
            if (initiatorDescriptor == TimeFadeBlock.MinValueInterchangeableInput.PortDescriptor)
            {
                this.SetMinValue(((RuntimeDataPort<Double>) initiator).CurrentValue, true);
            }
            else if (initiatorDescriptor == TimeFadeBlock.MaxValueInterchangeableInput.PortDescriptor)
            {
                this.SetMaxValue(((RuntimeDataPort<Double>) initiator).CurrentValue, true);
            }
            else if (initiatorDescriptor == TimeFadeBlock.FadeTimeInterchangeableInput.PortDescriptor)
            {
                this.SetTimeValue(((RuntimeDataPort<Double>) initiator).CurrentValue, true);
            }
            else if (initiatorDescriptor == TimeFadeBlock.ExternalValueInterchangeableInput.PortDescriptor)
            {
                this.SetSynchronizedValue(((RuntimeDataPort<Double>) initiator).CurrentValue);
            }
            else if ((initiatorDescriptor == TimeFadeBlock.FadeUpBoolInPort ||
                      initiatorDescriptor == TimeFadeBlock.FadeDownBoolInPort) &&
                     (_eventAndConditionsPorts.Value == FadeTriggerPortSet.BoolDataPorts ||
                      _eventAndConditionsPorts.Value == FadeTriggerPortSet.All))
            {
                // Bool ports: only up true requests a fade up, only down true requests a fade
                // down, and both true or both false stop the fade.
                if (_fadeUpBoolInPort.CurrentValue && !_fadeDownBoolInPort.CurrentValue)
                {
                    this.FadeUpInternal();
                }
                else if (_fadeDownBoolInPort.CurrentValue && !_fadeUpBoolInPort.CurrentValue)
                {
                    this.FadeDownInternal();
                }
                else
                {
                    this.StopFadeInternal();
                }
            }
            else if (initiatorDescriptor == TimeFadeBlock.FadeUpEventPort &&
                     (_eventAndConditionsPorts.Value == FadeTriggerPortSet.DedicatedEvents || _eventAndConditionsPorts.Value == FadeTriggerPortSet.All))
            {
                this.FadeUpInternal();
            }
            else if (initiatorDescriptor == TimeFadeBlock.FadeDownEventPort &&
                     (_eventAndConditionsPorts.Value == FadeTriggerPortSet.DedicatedEvents || _eventAndConditionsPorts.Value == FadeTriggerPortSet.All))
            {
                this.FadeDownInternal();
            }
            else if (initiatorDescriptor == TimeFadeBlock.PauseEventPort &&
                     (_eventAndConditionsPorts.Value == FadeTriggerPortSet.DedicatedEvents || _eventAndConditionsPorts.Value == FadeTriggerPortSet.All))
            {
                this.StopFadeInternal();
            }
            else if (initiatorDescriptor == TimeFadeBlock.SingleFadeEventPort &&
                     (_eventAndConditionsPorts.Value == FadeTriggerPortSet.SingleEvent || _eventAndConditionsPorts.Value == FadeTriggerPortSet.All))
            {
                // Toggle: a running fade is stopped. When still, it fades down if the last stopped
                // fade went up or the value is already at the maximum, else it fades up. Example:
                // press once at the minimum to fade up, again to pause (recording UP), and a third
                // time to fade down.
                switch (_cFadeMode)
                {
                    case FadeMode.STILL:
                        if (_currentFadeMode == FadeMode.UP || _currentValue >= _maxValue)
                        {
                            this.FadeDownInternal();
                        }
                        else
                        {
                            this.FadeUpInternal();
                        }
                        break;
                    case FadeMode.UP:
                    case FadeMode.DOWN:
                        this.StopFadeInternal();
                        break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }
            else if (initiatorDescriptor == TimeFadeBlock.ResetEventPort)
            {
                // Reset stops first, so the stopped event fires at the old value, and then jumps
                // to the sync value.
                this.StopFadeInternal();
                this.SetValueInternal(_midValue);
            }
            else if (initiatorDescriptor == TimeFadeBlock.ImmediateUpEventPort)
            {
                // Immediate jumps write the bound before stopping, so listeners of the stopped
                // event already see the end value. These jumps, like reset, are obeyed whatever
                // trigger port set is selected.
                this.SetValueInternal(_maxValue);
                this.StopFadeInternal();
            }
            else if (initiatorDescriptor == TimeFadeBlock.ImmediateDownEventPort)
            {
                this.SetValueInternal(_minValue);
                this.StopFadeInternal();
            }
            return true;
        }

        /// <summary>
        /// Enabling publishes the sync value; disabling stops any fade.
        /// </summary>
        protected override void OnEnabledChanged(Boolean newEnabledState)
        {
            base.OnEnabledChanged(newEnabledState);
            if (newEnabledState)
            {
                this.SetValueInternal(_midValue);
            }
            else
            {
                this.StopFadeInternal();
            }

        }

        /// <summary>
        /// Moves one step per tick, only while enabled, not failed and fading. When the next step
        /// would reach or pass the bound, the value is set to the bound and the fade stops; for
        /// example, value 96, step 5, max 100 gives 100 and a stopped event.
        /// </summary>
        protected override void OnTimerElapsed(long eventTimeInMicros)
        {
            base.OnTimerElapsed(eventTimeInMicros);
            if (Enabled && !ExecutionFailed)
            {
                switch (_cFadeMode)
                {
                    case FadeMode.STILL:
                        break;
                    case FadeMode.UP:
                        if (_currentValue + _stepSize >= _maxValue)
                        {
                            this.SetValueInternal(_maxValue);
                            this.StopFadeInternal();
                        }
                        else
                        {
                            this.SetValueInternal(_currentValue + _stepSize);
                        }
                        break;
                    case FadeMode.DOWN:
                        if (_currentValue - _stepSize <= _minValue)
                        {
                            this.SetValueInternal(_minValue);
                            this.StopFadeInternal();
                        }
                        else
                        {
                            this.SetValueInternal(_currentValue - _stepSize);
                        }
                        break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }
        }

        protected override void OnDestroy()
        {
            // Stops the fade so that further timer elapsed events are ignored
            _cFadeMode = FadeMode.STILL;
            base.OnDestroy();
        }

        /// <summary>
        /// Refuses a minimum above the current maximum (an equal value is allowed). throwError is
        /// true only on the RunInternal path. Accepted values recompute the step size.
        /// </summary>
        private void SetMinValue(Double newMinValue, Boolean throwError = false)
        {
            if (newMinValue > _maxValue)
            {
                if (throwError)
                {
                    throw new ArgumentException(String.Format(Resources.ArgumentExceptionFadeLowerBoundAboveUpper, Id),
                        TimeFadeBlock.MinValueInterchangeableInput.PortDescriptor.Identifier);
                }
                return;
            }
            _minValue = newMinValue;
            this.CalculateStepSize();
        }

        /// <summary>
        /// Mirror of SetMinValue: a maximum below the current minimum is refused, and accepted
        /// values recompute the step.
        /// </summary>
        private void SetMaxValue(Double newMaxValue, Boolean throwError = false)
        {
            if (newMaxValue < _minValue)
            {
                if (throwError)
                {
                    throw new ArgumentException(String.Format(Resources.ArgumentExceptionFadeHigherBoundBelowLower, Id),
                        TimeFadeBlock.MinValueInterchangeableInput.PortDescriptor.Identifier);
                }
                return;
            }
            _maxValue = newMaxValue;
            this.CalculateStepSize();
        }

        /// <summary>
        /// Zero or negative times are refused. Positive values below 0.1 are raised to 0.1, so a
        /// fade always has at least one step; for example, 0.05 becomes 0.1, giving exactly one
        /// step.
        /// </summary>
        private void SetTimeValue(Double newValue, Boolean throwError = false)
        {
            if (newValue <= 0)
            {
                if (throwError)
                {
                    throw new ArgumentException(String.Format(Resources.ArgumentExceptionFadeTimeTooLow, Id), TimeFadeBlock.MinValueInterchangeableInput.PortDescriptor.Identifier);
                }
                return;
            }
            this._timeValue = Math.Max(0.1, newValue);
            this.CalculateStepSize();
        }

        /// <summary>
        /// Clamps to the current bounds (150 with bounds 0 and 100 becomes 100), stops any fade,
        /// and makes the result both the current value and the reset value.
        /// </summary>
        private void SetSynchronizedValue(Double newValue)
        {
            if (newValue < _minValue)
            {
                newValue = _minValue;
            }
            else if (newValue > _maxValue)
            {
                newValue = _maxValue;
            }
            this.StopFadeInternal();
            _midValue = newValue;
            this.SetValueInternal(newValue);
        }

        /// <summary>
        /// The range is split into fadeTime × 1000 / 100 = fadeTime × 10 steps, one per tick: min
        /// 0, max 100 and time 5 give 50 steps of 2. Equal bounds give a step of 0.
        /// </summary>
        private void CalculateStepSize()
        {
            _stepSize = (_maxValue - _minValue) / ((_timeValue * 1000.0) / 100.0);
        }

        /// <summary>
        /// From still at or above the maximum, nothing fades; only UP is recorded for the toggle.
        /// Otherwise fading up starts and the up flag is set. While already fading up the retrigger
        /// behavior applies; while fading down the opposite-direction behavior applies, where
        /// SwitchDirection stops the down fade, firing its stopped event, then starts up.
        /// </summary>
        private void FadeUpInternal()
        {
            switch (_cFadeMode)
            {
                case FadeMode.STILL:
                    if (_currentValue >= _maxValue)
                    {
                        _currentFadeMode = FadeMode.UP;
                    }
                    else
                    {
                        _currentFadeMode = FadeMode.STILL;
                        _cFadeMode = FadeMode.UP;
                        _fadeUpBoolOutPort.SetValueFromOwner(this, true);
                    }
                    break;
                case FadeMode.UP:
                    switch (_retriggerBehavior.Value)
                    {
                        case FadeRetriggerBehavior.ContinueFading:
                            break;
                        case FadeRetriggerBehavior.Pause:
                            this.StopFadeInternal();
                            break;
                        case FadeRetriggerBehavior.SkipToEnd:
                            this.SetValueInternal(_maxValue);
                            this.StopFadeInternal();
                            break;
                        default:
                            throw new ArgumentOutOfRangeException();
                    }
                    break;
                case FadeMode.DOWN:
                    switch (_oppositeDirectionBehavior.Value)
                    {
                        case FadeToOppositeDirectionBehavior.Ignore:
                            break;
                        case FadeToOppositeDirectionBehavior.Pause:
                            this.StopFadeInternal();
                            break;
                        case FadeToOppositeDirectionBehavior.SwitchDirection:
                            this.StopFadeInternal();
                            _currentFadeMode = FadeMode.DOWN;
                            _cFadeMode = FadeMode.UP;
                            _fadeUpBoolOutPort.SetValueFromOwner(this, true);
                            break;
                        default:
                            throw new ArgumentOutOfRangeException();
                    }
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Mirror of FadeUpInternal toward the minimum, using the down flag and the lower bound.
        /// </summary>
        private void FadeDownInternal()
        {
            switch (_cFadeMode)
            {
                case FadeMode.STILL:
                    if (_currentValue <= _minValue)
                    {
                        _currentFadeMode = FadeMode.DOWN;
                    }
                    else
                    {
                        _currentFadeMode = FadeMode.STILL;
                        _cFadeMode = FadeMode.DOWN;
                        _fadeDownBoolOutPort.SetValueFromOwner(this, true);
                    }
                    break;
                case FadeMode.UP:
                    switch (_oppositeDirectionBehavior.Value)
                    {
                        case FadeToOppositeDirectionBehavior.Ignore:
                            break;
                        case FadeToOppositeDirectionBehavior.Pause:
                            this.StopFadeInternal();
                            break;
                        case FadeToOppositeDirectionBehavior.SwitchDirection:
                            this.StopFadeInternal();
                            _currentFadeMode = FadeMode.UP;
                            _cFadeMode = FadeMode.DOWN;
                            _fadeDownBoolOutPort.SetValueFromOwner(this, true);
                            break;
                        default:
                            throw new ArgumentOutOfRangeException();
                    }
                    break;
                case FadeMode.DOWN:
                    switch (_retriggerBehavior.Value)
                    {
                        case FadeRetriggerBehavior.ContinueFading:
                            break;
                        case FadeRetriggerBehavior.Pause:
                            this.StopFadeInternal();
                            break;
                        case FadeRetriggerBehavior.SkipToEnd:
                            this.SetValueInternal(_minValue);
                            this.StopFadeInternal();
                            break;
                        default:
                            throw new ArgumentOutOfRangeException();
                    }
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// The value is tracked even while disabled but published only when enabled. The mirrored
        /// output is min + max - value; for example, 30 with bounds 0 and 100 gives 70.
        /// </summary>
        private void SetValueInternal(Double newValue)
        {
            _currentValue = newValue;
            if (Enabled)
            {
                _currentValueOutPort.SetValueFromOwner(this, newValue);
                _invCurrentValueOutPort.SetValueFromOwner(this, _minValue + _maxValue - newValue);
            }
        }

        /// <summary>
        /// Records the stopped direction in _currentFadeMode before clearing the running one;
        /// stopping when already still records STILL. When enabled, the matching fading flag is
        /// cleared and its stopped event fired; a disabled block only changes state.
        /// </summary>
        private void StopFadeInternal()
        {
            _currentFadeMode = _cFadeMode;
            _cFadeMode = FadeMode.STILL;

            if (Enabled)
            {
                switch (_currentFadeMode)
                {
                    case FadeMode.STILL:
                        break;
                    case FadeMode.UP:
                        _fadeUpBoolOutPort.SetValueFromOwner(this, false);
                        _fadeUpStoppedEventPort.Trigger();
                        break;
                    case FadeMode.DOWN:
                        _fadeDownBoolOutPort.SetValueFromOwner(this, false);
                        _fadeDownStoppedEventPort.Trigger();
                        break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }
        }
    }
}
