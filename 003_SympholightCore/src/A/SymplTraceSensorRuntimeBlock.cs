/*
 * Runtime block that turns readings from a SymplTrace sensor box into output port values and
 * presence events. It keeps the current box in sensorBox and moves its event subscription whenever
 * the device, the target id or target validity changes, and it drops the subscription on destroy.
 * Current, proximity, ultrasonic and vibration readings go to data ports. Changes in the vibration
 * value mark activity and can raise presence-started, and the timer raises presence-ended once no
 * change has been seen for longer than the timeout.
 */
using Torverex.Contracts;
using Torverex.Contracts.Internal.Common;
using Torverex.Devices.Configuration;
using Torverex.Devices.Description;
using Torverex.Devices.DeviceManagement;
using Torverex.Devices.Interfaces.SymplTrace;
using Torverex.Base.Utils;
using Newtonsoft.Json.Linq;
using SympholightCore.Workflow.Blocks.SymplTrace.Model;
using SympholightCore.Workflow.Engine;
using SympholightCore.Workflow.Model.Descriptors;
using System;
using System.Collections.Generic;

namespace A
{
    internal sealed class SymplTraceSensorRuntimeBlock : FFB
    {
        private readonly RuntimeDataPort<double> ultrasonicsPort;
        private readonly RuntimeDataPort<double> currentPort;
        private readonly RuntimeDataPort<double> proximityPort;
        private readonly RuntimeDataPort<double> vibrationPort;
        private readonly RuntimeEventOutPort presenceStartedPort;
        private readonly RuntimeEventOutPort presenceEndedPort;
        private ISymplTraceSensorBox sensorBox;
        /// <summary>
        /// The timeout in microseconds, computed from the presence timeout property, which is given
        /// in seconds.
        /// </summary>
        private long presenceTimeoutMicros;
        private volatile bool presenceActive;
        /// <summary>
        /// Counter time of the last vibration change; zero means no change has been recorded yet.
        /// </summary>
        private long lastChangeMicros;
        private double lastVibrationValue;

        protected override void OnDestroy()
        {
            base.OnDestroy();
            Unsubscribe(sensorBox);
        }

        protected override bool RunInternal(object initiator, object initiatorDescriptor, RuntimePort remoteInitiator, out List<RuntimeBlock> waitingForBlocks, ref bool blockRequestedReschedule)
        {
            waitingForBlocks = null;
            // A run does nothing, because the outputs are driven only by sensor events.
            return true;
        }

        protected override void OnPropertyChanged(RuntimeBlockProperty property)
        {
            base.OnPropertyChanged(property);
            if (property.Descriptor != SymplTraceSensorBlock.PresenceTimeoutProperty)
                return;
            // Example: a property value of 5 gives 5,000,000 microseconds.
            presenceTimeoutMicros = ((SympholightCore.Workflow.Engine.Int64BlockProperty)property).Value * 1000000L;
        }

        protected override void U(ILiveDevice oldDevice, ILiveDevice newDevice)
        {
            base.U(oldDevice, newDevice);
            // The handler comes off the old device before it is added to the new one.
            Unsubscribe(oldDevice as ISymplTraceSensorBox);
            sensorBox = newDevice as ISymplTraceSensorBox;
            Subscribe(sensorBox);
        }

        protected override void OnTargetIdChanged(string newTargetId, string oldTargetId)
        {
            // Unsubscribing before the base call releases the box held for the old target; after
            // the change, the new box is read from the live device.
            Unsubscribe(sensorBox);
            base.OnTargetIdChanged(newTargetId, oldTargetId);
            sensorBox = EA?.LiveDevice as ISymplTraceSensorBox;
            Subscribe(sensorBox);
        }

        protected override void OnIsTargetValidChanged(bool isTargetValid)
        {
            base.OnIsTargetValidChanged(isTargetValid);
            if (isTargetValid)
            {
                sensorBox = EA?.LiveDevice as ISymplTraceSensorBox;
                Subscribe(sensorBox);
            }
            else
            {
                Unsubscribe(sensorBox);
                sensorBox = null;
            }
        }

        protected override void OnTimerElapsed(long eventTimeInMicros)
        {
            base.OnTimerElapsed(eventTimeInMicros);
            // Presence ends only while it is active and the gap is strictly longer than the
            // timeout: with 5,000,000, a gap of 5,000,000 keeps it and 5,000,001 ends it.
            if (!presenceActive || HighResolutionCounter.MicrosValue - lastChangeMicros <= presenceTimeoutMicros)
            {
                return;
            }
            presenceActive = false;
            presenceEndedPort.Trigger();
        }

        private void Subscribe(ISymplTraceSensorBox box)
        {
            // Removing the handler first means that subscribing twice to the same box does not add
            // it twice.
            Unsubscribe(box);
            if (box == null)
                return;
            box.SensorDataTransmitted += new EventHandler<ValueEventArgs<SymplTraceSensorData>>(OnSensorDataTransmitted);
            // A full update right after subscribing fills the ports without waiting for the next
            // change.
            box.UpdateAllSensorData();
        }

        private void Unsubscribe(ISymplTraceSensorBox box)
        {
            if (box == null)
                return;
            box.SensorDataTransmitted -= new EventHandler<ValueEventArgs<SymplTraceSensorData>>(OnSensorDataTransmitted);
        }

        private void OnSensorDataTransmitted(object sender, ValueEventArgs<SymplTraceSensorData> args)
        {
            if (!Enabled)
                return;
            if (args.Value.Classification != SensorDataClassification.TrackingTagDetection)
            {
                switch (args.Value.SensorType)
                {
                    case TorverexSensorType.Current:
                        currentPort.SetValueFromOwner(this, args.Value.Value);
                        break;
                    case TorverexSensorType.Proximity:
                        proximityPort.SetValueFromOwner(this, args.Value.Value);
                        break;
                    case TorverexSensorType.Ultrasonics:
                        ultrasonicsPort.SetValueFromOwner(this, args.Value.Value);
                        break;
                    case TorverexSensorType.VibrationSensor:
                        vibrationPort.SetValueFromOwner(this, args.Value.Value);
                        // The port is written on every reading, but the presence logic runs only
                        // when the value differs from the last one.
                        if (Math.Abs(args.Value.Value - lastVibrationValue) <= double.Epsilon)
                            break;
                        lastVibrationValue = args.Value.Value;
                        // The first change only records the time, and later changes also start
                        // presence. Example: readings 0.2, 0.2, 0.5 record the time at 0.2, skip
                        // the repeat, and raise presence-started at 0.5.
                        if (lastChangeMicros != 0L)
                        {
                            lastChangeMicros = HighResolutionCounter.MicrosValue;
                            // Further changes while presence is active only refresh the time, so
                            // presence-started fires once per period of presence.
                            if (presenceActive)
                                break;
                            presenceActive = true;
                            presenceStartedPort.Trigger();
                            break;
                        }
                        lastChangeMicros = HighResolutionCounter.MicrosValue;
                        break;
                    default:
                        break;
                }
            }
        }
    }
}
