/*
 * Turns occupancy signals from a DALI input sensor into workflow events, accepting both OSM and
 * standard input event formats. Both event handlers funnel into TimerResetSequence, which reads
 * the retriggerable flag and either fires the occupancy port on every signal or runs a one-shot
 * countdown. In countdown mode the first signal fires occupancy and sets the DALIState port true;
 * later signals only restart the countdown, and when it runs out the timeout port fires and
 * DALIState goes false. The retriggerable flag and timeout are kept in fields updated from
 * edit-time property changes.
 */
using System;
using System.Collections.Generic;
using System.Timers;
using Torverex.Devices.Contracts.Internal.Configuration.Types;
using Torverex.Devices.Contracts.Internal.DeviceManagement;
using Torverex.Devices.Contracts.Internal.Dali.Engine;
using Torverex.Devices.Interfaces.Dali;
using SympholightCore.DaliSL;
using SympholightCore.Workflow.Engine;
using SympholightCore.Workflow.Model.Descriptors;
using SympholightCore.Workflow.Model;
using Torverex.Dali;

namespace SympholightCore.Workflow.Blocks.Dali
{
    /// <summary>
    /// Used to support hardware Dali input occupancy sensor.
    /// </summary>
    internal sealed class DaliInputOccupancySensor : DaliInput
    {
        #region Fields
        private readonly RuntimeEventOutPort m_occupancyTrigger;
        private readonly RuntimeEventOutPort m_timeoutTrigger;
        /// <summary>
        /// One-shot countdown; its Elapsed handler runs on a thread pool thread, separate from the
        /// DALI event handlers.
        /// </summary>
        private readonly Timer m_timer;
        private bool m_retriggerable;
        /// <summary>
        /// Timeout in seconds, taken from the sensor timer constant scaled by 0.001, and multiplied
        /// back by 1000 wherever it becomes a timer interval.
        /// </summary>
        private double m_currentTimeout = DaliDevicesInfo.DaliSensorTimer * 0.001;
        #endregion

        #region Base class overrides
        public override bool ValidateDeviceType(ISystemDeviceType deviceType)
        {
            // Accepts exactly two device types: the OSM PIR input and the standard-input occupancy
            // sensor.
            return (deviceType == DaliOsmInputTypes.DaliPir) || (deviceType == DaliStdInputTypes.DaliStdInputOccupancySensor);
        }

        /// <summary>
        /// Detaches the timer handler so a countdown still pending cannot raise port updates on a
        /// destroyed block.
        /// </summary>
        protected override void OnDestroy()
        {
            base.OnDestroy();
            // Remove local hooks.
            m_timer.Elapsed -= OnTimerElapsed;
        }

        protected override bool RunInternal(object initiator, object initiatorDescriptor, RuntimePort remoteInitiator,
            out List<RuntimeBlock> waitingForBlocks, ref bool blockRequestedReschedule)
        {
            // Nothing to wait on and nothing computed here; the ports are driven from the DALI
            // event handlers and the timer.
            waitingForBlocks = null;
            return true;
        }
        #endregion

        #region Recieve Dali events
        protected override void OnOsmEventReceived(DaliOsmInputSignalEventArgs e)
        {
            // Only a value of 1 counts as occupancy; any other OSM value is ignored.
            if (e.Value == 1)
            {
                TimerResetSequence();
            }
        }

        protected override void OnStdEventReceived(DaliStdInputSignalEventArgs e)
        {
            // Standard inputs report several instance types on the same channel; non-occupancy
            // instances return before any decoding.
            if (e.InstanceType != (byte)DaliInputInstanceType.OccupancySensor) // Only interested in sensors
            {
                return;
            }

            // Only the timer status flag from the decoded event value drives the block; the other
            // decoded flags are read and dropped.
            DaliGeneric.GetInputOccupancyEventValues(e.EventValue, out var eventTimerStatus, out var eventOccupancyStatus, out var eventPartialOccupancyStatus, out var eventErrorMissingCalibrationStatus, out var eventErrorMissingLampStatus, out var reportWithinReportingInterval, out var eventTimerStatusInverted);
            if (eventTimerStatus)
            {
                TimerResetSequence();
            }

        }
        #endregion

        #region Edit time property change
        protected override void OnPropertyChanged(RuntimeBlockProperty property)
        {
            base.OnPropertyChanged(property);

            if (ReferenceEquals(property.Descriptor, DaliInputOccupancySensorBlock.DaliInputOccupancySensorRetriggerable))
            {
                PropertyChanged(() =>
                {
                    // Written inside the PropertyChanged helper, the same helper
                    // TimerResetSequence uses to read this flag.
                    m_retriggerable = ((RuntimeBlockProperty<bool>)property).Value;
                });
            }
            else if (ReferenceEquals(property.Descriptor, DaliInputOccupancySensorBlock.DaliInputOccupancySensorTimeout))
            {
                PropertyChanged(() =>
                {
                    m_currentTimeout = ((RuntimeBlockProperty<double>)property).Value;
                    // Seconds to milliseconds, for example 30 becomes 30000; System.Timers.Timer
                    // rejects an interval of zero or less with an ArgumentException.
                    m_timer.Interval = m_currentTimeout * 1000d;
                });
            }
        }

        /// <summary>
        /// Empty override of the base timer hook; this block's countdown is the private
        /// System.Timers.Timer handled below.
        /// </summary>
        protected override void OnTimerElapsed(long eventTimeInMicros)
        {
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Signals the occupancy trigger and implements the retriggerable behavior for the block.
        /// </summary>
        private void TimerResetSequence()
        {
            var accessedReTriggerable = false;
            // Reads the flag through the PropertyChanged helper into a local, so the branch below
            // uses one consistent value.
            PropertyChanged(() => { accessedReTriggerable = m_retriggerable; });

            if (!accessedReTriggerable)
            {
                // If not retriggerable just signal the occupancy and ...
                m_occupancyTrigger.Trigger();
            }
            else
            {
                // ... if restartable you just have to start it all over again
                if (!m_timer.Enabled)
                {
                    // Only the first signal of a burst fires occupancy: with a 30 s timeout and
                    // signals at 0, 10 and 25 s, occupancy fires at 0 and timeout at 55.
                    m_occupancyTrigger.Trigger();
                    m_timer.Start();
                    var daliState = GetPort<bool, bool>(DaliInputOccupancySensorBlock.PortDaliState);
                    daliState?.SetValueFromOwner(this, true);

                }
                else
                {
                    // Stop then Start restarts the full interval from now instead of keeping the
                    // remaining time.
                    m_timer.Stop();
                    m_timer.Start();
                }
            }
        }

        private void OnTimerElapsed(object sender, ElapsedEventArgs e)
        {
            // With AutoReset off this runs once per countdown, and only in retriggerable mode,
            // because only that path starts the timer.
            m_timeoutTrigger.Trigger();
            var daliState = GetPort<bool, bool>(DaliInputOccupancySensorBlock.PortDaliState);
            daliState?.SetValueFromOwner(this, false);
        }
        #endregion

        #region Constructors
        internal DaliInputOccupancySensor(RuntimeWorkflowModel owner, INotifyInitialized initializeDelegate,
            IDevicesManager deviceManager, ExternalDaliManager daliManager, Guid blockId, object metaDataDescriptor,
            WorkflowScheduleModes scheduleMode, Guid instanceId, Guid? deviceId)
            : base(owner, initializeDelegate, DaliInputOccupancySensorBlock.RealBlockType, blockId, deviceManager, daliManager, metaDataDescriptor, scheduleMode, instanceId, deviceId)
        {
            // The casts assume the block type defines these descriptors as event-out ports; a
            // different port type would throw InvalidCastException.
            m_occupancyTrigger = (RuntimeEventOutPort)GetPort(DaliInputOccupancySensorBlock.PortOccupancy);
            m_timeoutTrigger = (RuntimeEventOutPort)GetPort(DaliInputOccupancySensorBlock.PortTimeout);
            // The timer starts from the default timeout; a later timeout property change updates
            // its Interval.
            m_timer = new Timer(m_currentTimeout * 1000.0) { AutoReset = false };
            m_timer.Elapsed += OnTimerElapsed;
        }
        #endregion
    }
}
