/*
 * Handles DALI presence (PIR) signals. Only an occupied signal (value 1) does anything. With
 * retrigger off, each occupied signal fires _resetEventFired. With retrigger on, the first signal
 * also starts a one-shot timer and sets FireOnOccupied to true. Later signals restart the timer,
 * and its expiry fires _resetElapsedTimer and sets FireOnOccupied to false. The EnableRetrigger
 * and OccupiedDelay settings arrive as property changes and are applied through ScheduleAction.
 * Runs produce nothing themselves.
 */
using Torverex.Devices.Configuration;
using Torverex.Devices.DeviceManagement;
using Torverex.OldRenderEngine.Dali;
using Torverex.Dali;
using Torverex.Dali.Engine;
using Torverex.Dali.Model;
using SympholightCore.DaliSL;
using SympholightCore.Workflow.Blocks.Dali.Base;
using SympholightCore.Workflow.Dali.Model.Digital;
using SympholightCore.Workflow.Engine;
using SympholightCore.Workflow.Model;
using System;
using System.Collections.Generic;
using System.Timers;

namespace SympholightCore.Workflow.Blocks.Dali
{
    internal sealed class DigitalDaliRuntimeBlock :
        DaliBaseDataRuntimeBlock
    {
        /// <summary>
        /// Execution input fired on occupancy.
        /// </summary>
        private readonly ExecutionInput _resetEventFired;
        /// <summary>
        /// Execution input fired when the occupied delay expires.
        /// </summary>
        private readonly ExecutionInput _resetElapsedTimer;
        /// <summary>
        /// Counts down the occupied delay; its interval is in milliseconds, derived from
        /// OccupiedDelay seconds.
        /// </summary>
        private readonly Timer _timer;

        private bool _enableRetrigger; // Boolean flag to indicate if the timer can be reset when already running
        private double _occupiedDuration; // Number of seconds that we should wait before turning over the switch from on to off (when occupied).

        public override SystemDeviceType Type
        {
            get
            {
                return DaliInputTypes.DaliPir;
            }
        }


        protected override void OnDestroy()
        {
            base.OnDestroy();
            // Detaches ResetValue so a later expiry no longer calls into this block.
            _timer.Elapsed -= ResetValue;
        }

        protected override bool RunInternal(
            object initiator, 
            object initiatorDescriptor, 
            RuntimePort remoteInitiator, 
            out List<RuntimeBlock> waitingForBlocks,
            ref bool blockRequestedReschedule)
        {
            // Outputs are written from the signal and timer handlers, not here.
            waitingForBlocks = null;

            return true;
        }

        protected override void OnInputSignal(DaliInputSignalEventArgs e)
        {
            // Any other value, including 0, is ignored, so the switch back to off comes only from
            // the timer.
            if (e.Value == 1) // Occupied
            {
                // Reads the flag through ScheduleAction to stay on the block's execution context;
                // the check below runs inside the same action.
                ScheduleAction(() =>
                {
                    var triggered = _enableRetrigger;

                    if (!triggered)
                    {
                        _resetEventFired.ExecuteImplicitly();
                    }
                    else
                    {
                        // First occupancy while the timer is idle: fire, start the countdown and
                        // report occupied.
                        if (!_timer.Enabled)
                        {
                            _resetEventFired.ExecuteImplicitly();
                            _timer.Start();
                            var fixed2 = this.GetPort<bool, bool>(DigitalDaliBlock.FireOnOccupied);
                            fixed2?.SetValueFromOwner(this, true);
                        }
                        else
                        {
                            // Stop then Start restarts the full interval. Example: with a 30 s
                            // delay and signals at t=0 and t=20, ResetValue runs at about t=50.
                            _timer.Stop();
                            _timer.Start();
                        }
                    }
                });
            }
        }

        protected override void OnPropertyChanged(RuntimeBlockProperty property)
        {
            base.OnPropertyChanged(property);

            if (property.Descriptor == DigitalDaliBlock.EnableRetrigger)
            {
                var booleanProperty = (BooleanRuntimeBlockProperty)property;
                // The flag is written through ScheduleAction, the same path that reads it in
                // OnInputSignal.
                ScheduleAction(() =>
                {
                    _enableRetrigger = booleanProperty.Value;
                });
            }
            else if (property.Descriptor == DigitalDaliBlock.OccupiedDelay)
            {
                var doubleProperty = (DoubleRuntimeBlockProperty)property;
                ScheduleAction(() =>
                {
                    _occupiedDuration = doubleProperty.Value;
                    // Example: an OccupiedDelay of 30 gives an Interval of 30000 ms.
                    // System.Timers.Timer rejects an interval of zero or less with
                    // ArgumentException, and before any change its interval is the default 100 ms.
                    _timer.Interval = _occupiedDuration * 1000.0;
                });
            }
        }

        /// <summary>
        /// Raised by System.Timers.Timer on a thread-pool thread rather than through
        /// ScheduleAction.
        /// </summary>
        private void ResetValue(object sender, ElapsedEventArgs e)
        {
            _resetElapsedTimer.ExecuteImplicitly();
            var rfixed = this.GetPort<bool, bool>(DigitalDaliBlock.FireOnOccupied);
            rfixed?.SetValueFromOwner(this, false);
        }

        public DigitalDaliRuntimeBlock(RuntimeWorkflowModel workflowModel,
                                       INotifyInitialized nofityInitialized,
                                       DevicesManager devicesManager,
                                       ExternalDaliManager externalDaliManager,
                                       Guid workflowId,
                                       object context,
                                       WorkflowScheduleModes scheduleMode,
                                       Guid workflowScheduleId,
                                       Guid targetId)
            :
            base(workflowModel, nofityInitialized, DigitalDaliBlock.Type, devicesManager, externalDaliManager, workflowId, context, scheduleMode, workflowScheduleId, targetId)
        {
            // AutoReset is false, so the timer fires once per start.
            _timer = new Timer();
            _timer.AutoReset = false;
            _timer.Elapsed += ResetValue;
        }
    }
}
