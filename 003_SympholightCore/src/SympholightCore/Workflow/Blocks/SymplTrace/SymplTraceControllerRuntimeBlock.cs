/*
 * Connects a workflow block to a SymplTrace controller found among the functional interfaces of
 * the block's source device. Input events become device commands, and device reports become output
 * port values. InitializeWithRepository and DetachTargetDevice manage the current target and its
 * two event subscriptions. RunInternal sends light and relay commands through
 * HandleRepositoryInitiator when a target exists; otherwise it parks the initiating port in
 * _repositoryLostDevice, which UpdateInputValuesIfNeeded drains once a controller is available
 * again. Sensor and tag-detection events flow the other way, each copied onto its matching port.
 */
using System;
using System.Collections.Generic;
using Torverex.Base.Utils;
using Torverex.Contracts.Internal.Common;
using Torverex.Devices.Contracts.Internal.DeviceManagement;
using Torverex.Devices.Contracts.Internal.Interfaces;
using Torverex.Devices.Contracts.Internal.Interfaces.SymplTrace;
using Torverex.Devices.Description;
using Torverex.Devices.Interfaces;
using Torverex.Devices.Interfaces.SymplTrace.Topology;
using Newtonsoft.Json.Linq;
using SympholightCore.Workflow.Blocks.SymplTrace.Model;
using SympholightCore.Workflow.Engine;
using SympholightCore.Workflow.Model;

#nullable enable

namespace SympholightCore.Workflow.Blocks.SymplTrace
{
    /// <summary>
    /// En runtimeblokk som representerer en SymplTrace-kontroller.
    /// </summary>
    internal sealed class SymplTraceControllerRuntimeBlock : FuncInterfaceRepositoryRuntimeBlock<ISymplTraceController>
    {
        /// <summary>
        /// Ports whose commands arrived while no controller was bound, waiting to be replayed. As a
        /// set it holds a repeatedly requested port once, and it stores ports rather than values,
        /// so a replayed light command sends whatever the light port holds at replay time.
        /// </summary>
        private readonly HashSet<RuntimePort> _repositoryLostDevice;

        private readonly RuntimeDataPort<double> _portLightControl;
        private readonly RuntimeEventInPort _portCloseRelay;
        private readonly RuntimeEventInPort _portOpenRelay;
        private readonly RuntimeDataPort<double> _portCurrentLightState;
        private readonly RuntimeDataPort<bool> _portCurrentRelayState;
        private readonly RuntimeDataPort<double> _portProximitySensor;
        private readonly RuntimeDataPort<double> _portPowerMeter;
        private readonly RuntimeDataPort<double> _portVoltageMeter;
        private readonly RuntimeDataPort<double> _portAmpereMeter;


        /// <summary>
        /// Opprett en instans av <see cref="SymplTraceControllerRuntimeBlock"/>-klassen
        /// </summary>
        public SymplTraceControllerRuntimeBlock(
            RuntimeWorkflowModel parentModel,
            INotifyInitialized notifyInitialized,
            IDevicesManager deviceManager,
            FunctionalInterfaceProvider functionalInterfaceProvider,
            IFunctionalInterfaceRepository<ISymplTraceController> functionalInterfaceRepository,
            Guid viewId,
            object modelId,
            WorkflowScheduleModes scheduleMode,
            Guid instanceId,
            Guid typeId
        )
            : base(
                parentModel,
                notifyInitialized,
                SymplTraceControllerBlock.Type,
                deviceManager,
                functionalInterfaceProvider,
                functionalInterfaceRepository,
                viewId,
                modelId,
                scheduleMode,
                instanceId,
                typeId
            )
        {
            _repositoryLostDevice = new HashSet<RuntimePort>();

            _portLightControl = GetPort(SymplTraceControllerBlock.PortLightControl);
            _portCloseRelay = (RuntimeEventInPort)GetPort(SymplTraceControllerBlock.PortCloseRelay);
            _portOpenRelay = (RuntimeEventInPort)GetPort(SymplTraceControllerBlock.PortOpenRelay);
            _portCurrentLightState = GetPort(SymplTraceControllerBlock.PortCurrentLightState);
            _portCurrentRelayState = GetPort(SymplTraceControllerBlock.PortCurrentRelayState);
            _portProximitySensor = GetPort(SymplTraceControllerBlock.PortProximitySensor);
            _portPowerMeter = GetPort(SymplTraceControllerBlock.PortPowerMeter);
            _portVoltageMeter = GetPort(SymplTraceControllerBlock.PortVoltageMeter);
            _portAmpereMeter = GetPort(SymplTraceControllerBlock.PortAmpereMeter);

            // Runs after every port field is assigned, since the handlers it subscribes write to
            // those port fields.
            InitializeWithRepository();
        }



        /// <inheritdoc />
        protected override bool RunInternal(
            object? initiator,
            object? initiatorDescriptor,
            RuntimePort? remoteInitiator,
            out List<RuntimeBlock>? waitingForBlocks,
            ref bool blockRequestedReschedule
        )
        {
            // Requested execution.
            waitingForBlocks = null;

            // Only port-triggered runs carry a command; any other initiator finishes the run with
            // nothing to do.
            if (initiator is not RuntimePort port)
            {
                return true;
            }

            var device = GetTargetDevice();

            if (device is null)
            {
                // With no controller the command is queued instead of sent. Close and open replace
                // each other, so only the latest relay request survives: close, then open, while
                // offline leaves only open pending.
                if (port == _portCloseRelay)
                {
                    _repositoryLostDevice.Remove(_portOpenRelay);
                }
                else if (port == _portOpenRelay)
                {
                    _repositoryLostDevice.Remove(_portCloseRelay);
                }

                // The light control port is queued the same way, and re-adding an already pending
                // port changes nothing.
                _repositoryLostDevice.Add(port);

                return true;
            }

            HandleRepositoryInitiator(port, device);

            return true;
        }


        /// <inheritdoc />
        protected override void OnTargetIdChanged(string newTargetId, string oldTargetId)
        {
            // The base class updates its target first; the controller is then looked up again for
            // the new target, and commands queued while offline are sent to it.
            base.OnTargetIdChanged(newTargetId, oldTargetId);
            InitializeWithRepository();
            UpdateInputValuesIfNeeded();
        }


        /// <inheritdoc />
        protected override void OnIsTargetValidChanged(bool isTargetValid)
        {
            base.OnIsTargetValidChanged(isTargetValid);

            if (isTargetValid)
            {
                InitializeWithRepository();
                UpdateInputValuesIfNeeded();
            }
            else
            {
                // An invalid target only drops the controller and its subscriptions; queued
                // commands stay pending for the next valid target.
                DetachTargetDevice();
            }
        }


        /// <inheritdoc />
        protected override void OnBindDevice(ISymplTraceController functionalInterface)
        {
            base.OnBindDevice(functionalInterface);
            // Binding is another point where commands queued while no device was present get
            // delivered.
            UpdateInputValuesIfNeeded();
        }


        /// <inheritdoc />
        protected override void OnRegisterForInput(ISymplTraceController functionalInterface)
        {
            base.OnRegisterForInput(functionalInterface);

            functionalInterface.SensorDataTransmitted += FunctionalInterface_SensorDataTransmitted;

            functionalInterface.TrackingTagDetectionTransmitted += FunctionalInterface_DetectionTransmitted;

            // Asks the controller to report all its sensor values, so the output ports can be
            // filled without waiting for the next change.
            functionalInterface.UpdateAllSensorData();
        }


        /// <inheritdoc />
        protected override void OnUnregisterForInput(ISymplTraceController functionalInterface)
        {
            base.OnUnregisterForInput(functionalInterface);

            functionalInterface.SensorDataTransmitted -= FunctionalInterface_SensorDataTransmitted;

            functionalInterface.TrackingTagDetectionTransmitted -= FunctionalInterface_DetectionTransmitted;
        }


        /// <summary>
        /// Routes each non-monitoring sensor report to the output port for its sensor type; reports
        /// are dropped while the block is disabled, and sensor types without a case are ignored.
        /// </summary>
        private void FunctionalInterface_SensorDataTransmitted(
            object? sender,
            ValueEventArgs<SymplTraceSensorData> args
        )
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
                case TorverexSensorType.PowerConsumptionView:
                    _portPowerMeter.SetValueFromOwner(this, args.Value.Value);
                    break;

                case TorverexSensorType.LightView:
                    _portCurrentLightState.SetValueFromOwner(this, args.Value.Value);
                    break;

                case TorverexSensorType.VoltageView:
                    _portVoltageMeter.SetValueFromOwner(this, args.Value.Value);
                    break;

                case TorverexSensorType.AmpereView:
                    _portAmpereMeter.SetValueFromOwner(this, args.Value.Value);
                    break;

                case TorverexSensorType.RelayView:
                    // The relay state arrives as a number and anything above zero gives true, e.g.
                    // 1.0 gives true while 0.0 or -1.0 give false.
                    _portCurrentRelayState.SetValueFromOwner(this, args.Value.Value > 0);
                    break;
            }
        }


        /// <summary>
        /// Handles JSON detection messages; only a "type" exactly equal to "tags" (case-sensitive)
        /// is used.
        /// </summary>
        private void FunctionalInterface_DetectionTransmitted(
            object? sender,
            ValueEventArgs<JObject> args
        )
        {
            try
            {
                var type = args.Value["type"]?.Value<string>();

                if (type is not null && type.Equals("tags"))
                {
                    // A missing "data" field or a value that cannot be converted to double throws,
                    // and the empty catch drops it, so the proximity port keeps its previous
                    // value.
                    _portProximitySensor.SetValueFromOwner(this, args.Value["data"]!.Value<double>());
                }
            }
            catch { }
        }


        /// <summary>
        /// Maps an input port to one device command: the light port sends its current value, the
        /// relay ports send fixed states, and any other port is ignored.
        /// </summary>
        private void HandleRepositoryInitiator(
            RuntimePort eventPort,
            ISymplTraceController device
        )
        {
            if (eventPort == _portLightControl)
            {
                device.SetLightValue(_portLightControl.CurrentValue);
            }
            else if (eventPort == _portCloseRelay)
            {
                device.SetRelayState(RelayState.Close);
            }
            else if (eventPort == _portOpenRelay)
            {
                device.SetRelayState(RelayState.Open);
            }
        }


        /// <summary>
        /// Drops the present target, then takes the first functional interface of the source's live
        /// device that is an ISymplTraceController, subscribes to its sensor and detection events
        /// and makes it the target. With no source device, no live device or no interface list, the
        /// block is left without a target.
        /// </summary>
        private void InitializeWithRepository()
        {
            DetachTargetDevice();

            var liveDevice = SourceDevice?.LiveDevice;

            if (liveDevice is null)
            {
                return;
            }

            var repositories = FunctionalInterfaceProvider.GetFunctionalInterfaces(liveDevice);

            if (repositories is null)
            {
                return;
            }

            for (var i = 0; i < repositories.Length; i++)
            {
                var repo = repositories[i] as ISymplTraceController;
                if (repo is not null)
                {
                    repo.SensorDataTransmitted += FunctionalInterface_SensorDataTransmitted;

                    repo.TrackingTagDetectionTransmitted += FunctionalInterface_DetectionTransmitted;

                    SetTargetDevice(repo);

                    // Stops at the first match, so further controllers on the same device are not
                    // used.
                    break;
                }
            }
        }


        /// <summary>
        /// Unsubscribes both handlers before clearing the target, so the block stops receiving
        /// events from a controller it no longer uses.
        /// </summary>
        private void DetachTargetDevice()
        {
            var device = GetTargetDevice();

            if (device is null)
            {
                return;
            }

            device.SensorDataTransmitted -= FunctionalInterface_SensorDataTransmitted;

            device.TrackingTagDetectionTransmitted -= FunctionalInterface_DetectionTransmitted;

            SetTargetDevice(null);
        }


        /// <summary>
        /// Replays each queued port against the current controller, then empties the queue; with no
        /// controller the queue is left as it is. HashSet enumeration has no defined order, so a
        /// pending light command and a pending relay command may be sent in either order.
        /// </summary>
        private void UpdateInputValuesIfNeeded()
        {
            var device = GetTargetDevice();

            if (device is null)
            {
                return;
            }

            foreach (var port in _repositoryLostDevice)
            {
                HandleRepositoryInitiator(port, device);
            }

            _repositoryLostDevice.Clear();
        }
    }
}
