/*
 * Fires an action on a fixed time grid. Timer ticks arrive through OnTimerElapsed, and the first
 * due tick anchors the grid. Each later due tick moves the next deadline to the following grid
 * point and calls ExeAndBlock on _ActualTimer. Changing the interval or re-enabling the block
 * clears the anchor, so the grid restarts at the next tick.
 */
using SympholightCore.Workflow.Engine;
using Torverex.Base.Utils;
using SympholightCore.Workflow.Model;
using System;
using System.Collections.Generic;

namespace SympholightCore.Control
{
    partial class ANDTimer : RuntimeBlock
    {
        private static long _MinResolutionInMicros = 0L;
        
        private readonly ANDTimerEx _ActualTimer;

        long _TimerStepInMicros;
        long _TimerStartMin;
        long _TimerNextTime;
        bool _Repeat;
        long _TimerCounter;
        
        protected override void OnPropertyChanged(RuntimeBlockProperty property)
        {
            if (TimerDescriptors.Interval == property.Descriptor)
            {
                UpdateTimer(((RuntimeBlockProperty<double>)property).Value);
            }

            if (TimerDescriptors.Repeat == property.Descriptor)
            {
                _Repeat = ((RuntimeBlockProperty<bool>)property).Value;
            }
        }

        protected override bool RunInternal(object initiator, object initiatorDescriptor,
            RuntimePort remoteInitiator, out List<RuntimeBlock> waitingForBlocks, ref bool blockRequestedReschedule)
        {
            waitingForBlocks = null;
            return true;
        }

        protected override void OnTimerElapsed(long eventTimeInMicros)
        {
            if (_TimerNextTime <= eventTimeInMicros)
            {
                if (_TimerStartMin <= 0L)
                {
                    _TimerStartMin = eventTimeInMicros;
                }
                this._TimerNextTime = NextTime(eventTimeInMicros, _TimerStartMin, _TimerStepInMicros);
                // On the anchoring tick _TimerStartMin equals the event time, so that tick fires
                // only when Repeat is set. Later due ticks fire whatever Repeat holds.
                if (_TimerStartMin != eventTimeInMicros || _Repeat)
                    // repetierende Timer schon beim ersten Anlauf
                {
                    _ActualTimer.ExeAndBlock();
                }
            }
            _TimerCounter++;
        }

        protected override void OnEnabledChanged(bool newEnabledState)
        {
            if (newEnabledState)
            {
                _TimerStartMin = 0L;
                _TimerNextTime = 0L;
            }
        }

        /// <summary>
        /// Returns the first grid point after now. Example: start 1000, step 500 and now 1700 give
        /// cur 700 and steps 1, so the result is 1000 + 500 + 500 = 2000. A late tick skips the
        /// grid points it missed instead of firing once for each.
        /// </summary>
        static long NextTime(long now, long start, long step)
        {
            long cur = now - start;
            long steps = cur / step;
            return start + steps * step + step; 
        }

        private void UpdateTimer(double diffInMs)
        {
            // The interval in milliseconds is rounded to one decimal and turned into microseconds:
            // 2.46 ms becomes 2.5 and then 2500 µs. Zeroing start and next time re-anchors the
            // grid on the next tick.
            this._TimerStepInMicros = (long)(Math.Round(diffInMs, 1) * 1e3);
            _TimerStartMin = 0L;
            _TimerNextTime = 0L;
        }
    }
}
