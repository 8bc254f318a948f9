/*
 * Runtime block that sends commands to a SymplTrace controller and reports its sensor readings.
 * Light and relay port changes arrive in RunInternal and either go straight to the controller
 * through ApplyPort or wait in pendingPorts while no controller is attached. ApplyPendingPorts
 * replays them once one is. AttachController takes the first ISymplTraceController among the live
 * device's functional interfaces and subscribes to its sensor and tracking-tag events, whose
 * handlers write meter, relay-state and proximity values to output ports. Changes to the target id
 * or to target validity reattach or detach the controller.
 */
using Autofac;
using Torverex.Contracts;
using Torverex.Contracts.Internal.Common;
using Torverex.Devices.Description;
using Torverex.Devices.DeviceManagement;
using Torverex.Devices.Interfaces;
using Torverex.Devices.Interfaces.SymplTrace;
using Newtonsoft.Json.Linq;
using SympholightCore.Workflow.Blocks.SymplTrace.Model;
using SympholightCore.Workflow.Engine;
using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.Descriptors;
using System;
using System.Collections.Generic;

namespace A
{
    internal sealed class SymplTraceControllerRuntimeBlock : YFB<ISymplTraceController>
    {
        /// <summary>
        /// Ports that changed while no controller was present. As a set, it holds a port that
        /// changed several times only once, and the replay uses that port's latest value.
        /// </summary>
        private readonly HashSet<RuntimePort> pendingPorts = new HashSet<RuntimePort>();
        private readonly RuntimeDataPort<double> lightControlPort;
        private readonly WLE closeRelayPort;
        private readonly WLE openRelayPort;
        private readonly RuntimeDataPort<double> currentLightStatePort;
        private readonly RuntimeDataPort<bool> currentRelayStatePort;
        private readonly RuntimeDataPort<double> proximitySensorPort;
        private readonly RuntimeDataPort<double> powerMeterPort;
        private readonly RuntimeDataPort<double> voltageMeterPort;
        private readonly RuntimeDataPort<double> ampereMeterPort;

        public SymplTraceControllerRuntimeBlock(RuntimeWorkflowModel workflowModel, INotifyInitialized notifyInitialized, Torverex.Devices.DeviceManagement.DevicesManager devicesManager, FunctionalInterfaceProvider functionalInterfaceProvider, FunctionalInterfaceRepository<ISymplTraceController> interfaceRepository, Guid blockId, object target, WorkflowScheduleModes scheduleModes, Guid parentId, Guid instanceId) :
            base(workflowModel, notifyInitialized, SymplTraceControllerBlock.Type, devicesManager, functionalInterfaceProvider, interfaceRepository, blockId, target, scheduleModes, parentId, instanceId)
        {
            // Ports are looked up by the descriptors of SymplTraceControllerBlock; the two relay
            // ports are cast to WLE instead of being fetched as typed data ports.
            lightControlPort = this.GetPort<double, double>(SymplTraceControllerBlock.PortLightControl);
            closeRelayPort = (WLE)GetPort(SymplTraceControllerBlock.PortCloseRelay);
            openRelayPort = (WLE)GetPort(SymplTraceControllerBlock.PortOpenRelay);
            currentLightStatePort = this.GetPort<double, double>(SymplTraceControllerBlock.PortCurrentLightState);
            currentRelayStatePort = this.GetPort<bool, bool>(SymplTraceControllerBlock.PortCurrentRelayState);
            proximitySensorPort = this.GetPort<double, double>(SymplTraceControllerBlock.PortProximitySensor);
            powerMeterPort = this.GetPort<double, double>(SymplTraceControllerBlock.PortPowerMeter);
            voltageMeterPort = this.GetPort<double, double>(SymplTraceControllerBlock.PortVoltageMeter);
            ampereMeterPort = this.GetPort<double, double>(SymplTraceControllerBlock.PortAmpereMeter);
            // Attaching in the constructor lets a block whose device already has a controller
            // handle events from the start.
            AttachController();
        }

        protected override bool RunInternal(object initiator, object initiatorDescriptor, RuntimePort remoteInitiator, out List<RuntimeBlock> waitingForBlocks, ref bool blockRequestedReschedule)
        {
            waitingForBlocks = null;
            // Only runs started by a port carry a command; any other initiator changes nothing,
            // and the run still returns true.
            RuntimePort runtimePort = initiator as RuntimePort;
            ISymplTraceController controller = EA;
            if (runtimePort != null)
            {
                if (controller == null)
                {
                    // Only the last relay command is kept, so the replay cannot undo it.
                    if (runtimePort == closeRelayPort)
                        pendingPorts.Remove(openRelayPort);
                    else if (runtimePort == openRelayPort)
                        pendingPorts.Remove(closeRelayPort);
                    // Example: close, then light, then open while detached leaves the light port
                    // and the open port queued, so the replay sets the light and turns the relay
                    // off.
                    pendingPorts.Add(runtimePort);
                }
                else
                    ApplyPort(runtimePort, controller);
            }
            return true;
        }

        protected override void OnTargetIdChanged(string newTargetId, string oldTargetId)
        {
            // The base handling runs first; then the controller is looked up for the new target
            // and queued commands are sent to it.
            base.OnTargetIdChanged(newTargetId, oldTargetId);
            AttachController();
            ApplyPendingPorts();
        }

        protected override void OnIsTargetValidChanged(bool isTargetValid)
        {
            base.OnIsTargetValidChanged(isTargetValid);
            // When the target becomes invalid the controller and its handlers are dropped, but
            // queued ports stay and are sent once it is valid again.
            if (isTargetValid)
            {
                AttachController();
                ApplyPendingPorts();
            }
            else
                DetachController();
        }

        protected override void W(ISymplTraceController controller)
        {
            base.W(controller);
            // After the base call, queued commands go to the current controller; nothing is sent
            // while none is attached.
            ApplyPendingPorts();
        }

        protected override void L(ISymplTraceController controller)
        {
            base.L(controller);
            controller.SensorDataTransmitted += new EventHandler<ValueEventArgs<SymplTraceSensorData>>(this.OnSensorDataTransmitted);
            controller.TrackingTagDetectionTransmitted += new EventHandler<ValueEventArgs<JObject>>(this.OnTrackingTagDetectionTransmitted);
            // A full sensor update right after subscribing gives the output ports current values
            // without waiting for the next change.
            controller.UpdateAllSensorData();
        }

        protected override void P(ISymplTraceController controller)
        {
            base.P(controller);
            controller.SensorDataTransmitted -= new EventHandler<ValueEventArgs<SymplTraceSensorData>>(this.OnSensorDataTransmitted);
            controller.TrackingTagDetectionTransmitted -= new EventHandler<ValueEventArgs<JObject>>(this.OnTrackingTagDetectionTransmitted);
        }

        private void OnSensorDataTransmitted(object sender, ValueEventArgs<SymplTraceSensorData> args)
        {
            // Readings are dropped while the block is disabled, so the ports keep their last
            // values.
            if (!Enabled)
                return;
            // Tracking-tag readings are skipped here; the proximity port is written by
            // OnTrackingTagDetectionTransmitted instead.
            if (args.Value.Classification != SensorDataClassification.TrackingTagDetection)
            {
                switch (args.Value.SensorType)
                {
                    case TorverexSensorType.ActivePower:
                        powerMeterPort.SetValueFromOwner(this, args.Value.Value);
                        break;
                    case TorverexSensorType.AmpereValue:
                        ampereMeterPort.SetValueFromOwner(this, args.Value.Value);
                        break;
                    case TorverexSensorType.ProximitySensor:
                        break;
                    case TorverexSensorType.RelayState:
                        // Any positive reading counts as true: 1.0 gives true, and 0.0 or a
                        // negative value gives false.
                        currentRelayStatePort.SetValueFromOwner(this, args.Value.Value > 0.0);
                        break;
                    case TorverexSensorType.Voltage:
                        voltageMeterPort.SetValueFromOwner(this, args.Value.Value);
                        break;
                    case TorverexSensorType.VoltageAmplitude:
                        ampereMeterPort.SetValueFromOwner(this, args.Value.Value);
                        break;
                    default:
                        break;
                }
            }
        }

        private void OnTrackingTagDetectionTransmitted(object sender, ValueEventArgs<JObject> args)
        {
            // Any exception while reading the JSON, such as a non-numeric field, is swallowed and
            // leaves the port unchanged.
            try
            {
                JToken typeToken = args.Value[EHC.H(12157)];
                string messageType = typeToken == null ? null : typeToken.Value<string>();
                // Only a message whose type field equals this one value updates the proximity
                // port.
                if (messageType == EHC.H(28376))
                {
                    proximitySensorPort.SetValueFromOwner(this, args.Value[EHC.H(28383)].Value<double>());
                }
            }
            catch (Exception)
            {
            }
        }

        private void ApplyPort(RuntimePort port, ISymplTraceController controller)
        {
            // Light values are narrowed from double to float for the controller; any port other
            // than the light port and the two relay ports is ignored.
            if (port == lightControlPort)
                controller.SetLightValue((float)((RuntimeDataPort<double>)port).CurrentValue);
            else if (port == closeRelayPort)
            {
                controller.SetRelayState(RelayState.ON);
            }
            else
            {
                if (!(port == openRelayPort))
                    return;
                controller.SetRelayState(RelayState.OFF);
            }
        }

        private void AttachController()
        {
            // Detaching first takes the handlers off any controller already held before a new one
            // is searched for.
            DetachController();
            // With no live device there is nothing to search, and the block stays detached.
            if (((FFB)this).EA?.LiveDevice == null)
                return;
            IFunctionalInterface[] functionalInterfaces = axd.GetFunctionalInterfaces(((FFB)this).EA.LiveDevice);
            if (functionalInterfaces == null)
                return;
            for (int index = 0; index < functionalInterfaces.Length; ++index)
            {
                // The first interface that is an ISymplTraceController is used and the loop stops;
                // a device with none leaves the block detached.
                if (functionalInterfaces[index] is ISymplTraceController liveInterface)
                {
                    liveInterface.SensorDataTransmitted += new EventHandler<ValueEventArgs<SymplTraceSensorData>>(this.OnSensorDataTransmitted);
                    liveInterface.TrackingTagDetectionTransmitted += new EventHandler<ValueEventArgs<JObject>>(this.OnTrackingTagDetectionTransmitted);
                    BA(liveInterface);
                    break;
                }
            }
        }

        private void DetachController()
        {
            if (EA == null)
                return;
            EA.SensorDataTransmitted -= new EventHandler<ValueEventArgs<SymplTraceSensorData>>(this.OnSensorDataTransmitted);
            EA.TrackingTagDetectionTransmitted -= new EventHandler<ValueEventArgs<JObject>>(this.OnTrackingTagDetectionTransmitted);
            BA(null);
        }

        private void ApplyPendingPorts()
        {
            ISymplTraceController controller = EA;
            // With no controller the queue is kept for a later attach.
            if (controller == null)
                return;
            // Each queued port is applied once with its current value, and the set is then cleared
            // so nothing is replayed twice.
            foreach (RuntimePort runtimePort in pendingPorts)
                ApplyPort(runtimePort, controller);
            pendingPorts.Clear();
        }
    }
}
