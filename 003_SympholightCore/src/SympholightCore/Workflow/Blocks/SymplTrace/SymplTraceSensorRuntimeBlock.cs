/*
 * Feeds readings from one SymplTrace sensor box into workflow output ports and turns changes in
 * the proximity reading into detection and timeout events. Each binding or target callback first
 * unsubscribes the box held in _device, then replaces it, so OnSensorDataTransmitted listens only
 * to the current box. A proximity change opens a detection period and stamps its time;
 * OnTimerElapsed closes the period and fires the timeout once no change has arrived for longer
 * than the configured presence timeout. The block takes no inputs, so RunInternal only finishes
 * the run.
 */
using System;
using System.Collections.Generic;
using Torverex.Base.Utils;
using Torverex.Contracts.Internal.Common;
using Torverex.Devices.Contracts.Internal.DeviceManagement;
using Torverex.Devices.Contracts.Internal.Interfaces.SymplTrace;
using Torverex.Devices.Description;
using Torverex.Devices.Interfaces;
using Torverex.Devices.Interfaces.SymplTrace;
using SympholightCore.Workflow.Blocks.SymplTrace.Model;
using SympholightCore.Workflow.Engine;
using SympholightCore.Workflow.Model;

#nullable enable

namespace SympholightCore.Workflow.Blocks.SymplTrace
{
    using Math = System.Math;

    /// <summary>
    /// En runtimeblokk som har ansvaret for en SymplTrace-sensorboks
    /// </summary>
    internal sealed class SymplTraceSensorRuntimeBlock : DeviceListRuntimeBlock
    {
        private readonly RuntimeDataPort<double> _portProximitySensor;
        private readonly RuntimeEventOutPort _portProximityTrigger;
        private readonly RuntimeEventOutPort _portProximitySensorTimeout;
        private readonly RuntimeDataPort<double> _portPowerMeter;
        private readonly RuntimeDataPort<double> _portVoltageMeter;
        private readonly RuntimeDataPort<double> _portAmpereMeter;

        /// <summary>
        /// Sensor box whose events are currently subscribed; null when the target has no such
        /// device.
        /// </summary>
        private ISymplTraceSensorBox? _device;
        /// <summary>
        /// Presence timeout in microseconds, derived from the timeout property.
        /// </summary>
        private long _timeoutInMicroseconds;
        /// <summary>
        /// True while a detection period is open, from the proximity trigger until the timeout
        /// event; volatile so the timer callback reads the latest value written by the sensor
        /// handler.
        /// </summary>
        private volatile bool _hasTimeout;
        /// <summary>
        /// Counter time of the latest proximity change; zero until the first change is seen.
        /// </summary>
        private long _sentOutSignalAtMicroseconds;
        /// <summary>
        /// Previous proximity reading used to detect changes; it starts at zero, so a first reading
        /// of 0 is not a change.
        /// </summary>
        private double _lastValue;

        /// <summary>
        /// Opprett en ny instans av <see cref="SymplTraceSensorRuntimeBlock"/>-klassen
        /// </summary>
        public SymplTraceSensorRuntimeBlock(
            RuntimeWorkflowModel parentModel,
            INotifyInitialized notifyInitialized,
            IDevicesManager deviceManager,
            FunctionalInterfaceProvider functionalInterfaceProvider,
            ILiveDevice liveDeviceModel,
            Guid viewId,
            object modelId,
            WorkflowScheduleModes scheduleMode,
            Guid instanceId,
            Guid typeId)
            : base(parentModel, SymplTraceSensorBlock.Type,
                   liveDeviceModel,
                   notifyInitialized, deviceManager, functionalInterfaceProvider,
                   viewId, modelId, scheduleMode, instanceId, typeId)
        {
            _portProximitySensor = GetPort(SymplTraceSensorBlock.PortProximityDatapoint);
            _portProximityTrigger = (RuntimeEventOutPort)GetPort(SymplTraceSensorBlock.PortProximityDetected);
            _portProximitySensorTimeout = (RuntimeEventOutPort)GetPort(SymplTraceSensorBlock.PortProximityDatapointTimeout);
            _portPowerMeter = GetPort(SymplTraceSensorBlock.PortPowerDatapoint);
            _portVoltageMeter = GetPort(SymplTraceSensorBlock.PortVoltageDatapoint);
            _portAmpereMeter = GetPort(SymplTraceSensorBlock.PortAmpereDatapoint);
        }


        /// <inheritdoc />
        protected override void OnDestroy()
        {
            base.OnDestroy();

            // Drops the subscription so the destroyed block no longer receives readings.
            UnregisterForInput(_device);
        }


        /// <inheritdoc />
        protected override bool RunInternal(
            object? initiator,
            object? initiatorDescriptor,
            RuntimePort? remoteInitiator,
            out List<RuntimeBlock>? waitingForBlocks,
            ref bool blockRequestedReschedule)
        {
            // Requested execution.
            waitingForBlocks = null;

            return true;
        }


        /// <inheritdoc />
        protected override void OnPropertyChanged(RuntimeBlockProperty property)
        {
            base.OnPropertyChanged(property);

            if (property.Descriptor == SymplTraceSensorBlock.PresenceTimeoutProperty)
            {
                // The property is in seconds: a value of 5 gives 5 * 1000000 = 5,000,000
                // microseconds.
                _timeoutInMicroseconds = ((RuntimeIntegerBlockProperty)property).Value * 1000000L;
            }
        }


        /// <inheritdoc />
        protected override void OnBoundDeviceChanged(ILiveDevice? oldDevice, ILiveDevice newDevice)
        {
            base.OnBoundDeviceChanged(oldDevice, newDevice);

            UnregisterForInput(oldDevice as ISymplTraceSensorBox);

            _device = newDevice as ISymplTraceSensorBox;

            RegisterForInput(_device);
        }


        /// <inheritdoc />
        protected override void OnTargetIdChanged(string newTargetId, string oldTargetId)
        {
            // Unsubscribes before the base call, because afterwards GetTargetDevice refers to the
            // new target and _device is overwritten.
            UnregisterForInput(_device);

            base.OnTargetIdChanged(newTargetId, oldTargetId);

            _device = GetTargetDevice()?.LiveDevice as ISymplTraceSensorBox;

            RegisterForInput(_device);
        }


        /// <inheritdoc />
        protected override void OnIsTargetValidChanged(bool isTargetValid)
        {
            base.OnIsTargetValidChanged(isTargetValid);

            if (isTargetValid)
            {
                _device = GetTargetDevice()?.LiveDevice as ISymplTraceSensorBox;

                RegisterForInput(_device);
            }
            else
            {
                UnregisterForInput(_device);

                _device = null;
            }
        }


        /// <inheritdoc />
        protected override void OnTimerElapsed(long eventTimeInMicros)
        {
            base.OnTimerElapsed(eventTimeInMicros);

            // Fires the timeout once per detection period. With a 5 s timeout and the last change
            // at 10,000,000 µs, a tick at 15,000,001 µs sees 5,000,001 > 5,000,000, clears the
            // flag and initiates the event; a tick at exactly 15,000,000 µs does not.
            if (_hasTimeout && HighResolutionCounter.Microseconds - _sentOutSignalAtMicroseconds > _timeoutInMicroseconds)
            {
                _hasTimeout = false;

                _portProximitySensorTimeout.Initiate();
            }
        }


        /// <summary>
        /// Removes the handler first so calling this twice for the same box leaves one
        /// subscription, then asks the box to report all current readings.
        /// </summary>
        private void RegisterForInput(ISymplTraceSensorBox? device)
        {
            UnregisterForInput(device);

            if (device is not null)
            {
                device.SensorDataTransmitted += OnSensorDataTransmitted;

                device.UpdateAllSensorData();
            }
        }


        private void UnregisterForInput(ISymplTraceSensorBox? device)
        {
            if (device is not null)
            {
                device.SensorDataTransmitted -= OnSensorDataTransmitted;
            }
        }


        /// <summary>
        /// Drops reports while the block is disabled and reports classed as monitoring; the rest
        /// are routed by sensor type, and other types are ignored.
        /// </summary>
        private void OnSensorDataTransmitted(object? _, ValueEventArgs<SymplTraceSensorData> args)
        {
            if (!Enabled)
            {
                return;
            }

            if (args.Value.Classification == SensorDataClassification.Monitoring)
            {
                return;
            }

            switch (args.Value.SensorType)
            {
                case TorverexSensorType.SensorBoxProximity:
                    // The raw value is always published, even when it equals the previous reading.
                    _portProximitySensor.SetValueFromOwner(this, args.Value.Value);

                    // double.Epsilon is the smallest positive double, so any difference at all
                    // counts as a change.
                    if (Math.Abs(args.Value.Value - _lastValue) > double.Epsilon)
                    {
                        _lastValue = args.Value.Value;

                        // The first change ever only sets the timestamp without firing the
                        // trigger. Later changes refresh the timestamp and fire the trigger only
                        // if no period is open. Example: 0→3 sets the stamp, 3→4 fires the
                        // trigger, 4→5 within the timeout only moves the stamp, and the timeout
                        // then fires after a quiet interval longer than the limit.
                        if (_sentOutSignalAtMicroseconds == 0)
                        {
                            _sentOutSignalAtMicroseconds =
                                HighResolutionCounter.Microseconds;
                        }
                        else
                        {
                            _sentOutSignalAtMicroseconds =
                                HighResolutionCounter.Microseconds;

                            if (!_hasTimeout)
                            {
                                _hasTimeout = true;

                                _portProximityTrigger.Initiate();
                            }
                        }
                    }

                    break;

                case TorverexSensorType.SensorBoxPowerConsumption:
                    _portPowerMeter.SetValueFromOwner(this, args.Value.Value);
                    break;

                case TorverexSensorType.SensorBoxVoltage:
                    _portVoltageMeter.SetValueFromOwner(this, args.Value.Value);
                    break;

                case TorverexSensorType.SensorBoxAmpere:
                    _portAmpereMeter.SetValueFromOwner(this, args.Value.Value);
                    break;
            }
        }
    }
}
