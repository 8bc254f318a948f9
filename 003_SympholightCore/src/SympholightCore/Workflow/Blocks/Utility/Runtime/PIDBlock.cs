/*
 * Implements a PID controller as a timed workflow block. PIDConfig holds the gains, output bounds,
 * setpoint, input and integral state, and each CalculatePidCycle call turns them into one clamped
 * output, using the microseconds since the previous cycle as the time step. PIDRuntimeBlock feeds
 * it: RunInternal stores the setpoint and process value or resets the integral, and OnTimerElapsed
 * runs a cycle and writes the output port, both under one lock. When the block is disabled, when
 * no process value has arrived yet, or when the process value is within 1.0 of the setpoint, only
 * the cycle timestamp moves, so the skipped time is not integrated.
 */
using System;
using System.Collections.Generic;
using Torverex.Base.Utils;
using SympholightCore.Workflow.Blocks.Utility.Model;
using SympholightCore.Workflow.Engine;
using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.Descriptors;

namespace SympholightCore.Workflow.Blocks.Utility.Runtime
{
    using Math = System.Math;

    /// <summary>
    /// The output bounds are fixed at construction, while gains, setpoint and input can be changed
    /// at any time through the properties.
    /// </summary>
    internal sealed class PIDConfig
    {
        private readonly double outputMax;
        private readonly double outputMin;
        /// <summary>
        /// Microsecond timestamp of the last cycle; 0 means the next cycle computes only the
        /// proportional term.
        /// </summary>
        private long lastCycleTimestamp;
        private double currentValue;
        /// <summary>
        /// Input value at the previous cycle, used for the derivative term.
        /// </summary>
        private double previousValue;
        /// <summary>
        /// Accumulated integral term with its gain already applied, always kept within the output
        /// bounds.
        /// </summary>
        private double initialIntegral;
        private double gainDerivative;
        private double gainIntegral;
        private double gainProportional;
        private double setpoint;

        public PIDConfig(double gainProportional, double gainIntegral, double gainDerivative, double outputMin, double outputMax)
        {
            GainDerivative = gainDerivative;
            GainIntegral = gainIntegral;
            GainProportional = gainProportional;
            this.outputMax = outputMax;
            this.outputMin = outputMin;
            // Because of this zero, a first CalculatePidCycle with no earlier InitializePid or
            // RestartPid gives a proportional-only result.
            this.lastCycleTimestamp = 0;
        }

        public double GainDerivative
        {
            get { return gainDerivative; }
            set { gainDerivative = value; }
        }

        public double GainIntegral
        {
            get { return gainIntegral; }
            set { gainIntegral = value; }
        }

        public double GainProportional
        {
            get { return gainProportional; }
            set { gainProportional = value; }
        }

        public double InputValue
        {
            get { return currentValue; }
            set { currentValue = value; }
        }

        public double SetPoint
        {
            get { return setpoint; }
            set { setpoint = value; }
        }

        /// <summary>
        /// Called on the reset trigger: it clears the accumulated integral and starts timing from
        /// now.
        /// </summary>
        public void InitializePid()
        {
            this.initialIntegral = 0;
            this.lastCycleTimestamp = HighResolutionCounter.MicrosValue;
        }

        /// <summary>
        /// Keeps the integral and only moves the timestamp, so the next time step does not include
        /// the skipped interval.
        /// </summary>
        public void RestartPid()
        {
            this.lastCycleTimestamp = HighResolutionCounter.MicrosValue;
        }

        public double CalculatePidCycle()
        {
            double error = SetPoint - InputValue; // input deviation

            double initialDerivative = 0;
            long newTimestamp = HighResolutionCounter.MicrosValue;

            if (this.lastCycleTimestamp > 0)
            {
                // pid calculation
                double timeDiff = (newTimestamp - this.lastCycleTimestamp) / 1000000.0;
                // The integral grows by Ki·error·dt and is then clamped to the output bounds,
                // which keeps it from winding up past what the output can reach.
                this.initialIntegral += this.GainIntegral * error * timeDiff;
                // integral boundaries
                this.initialIntegral = MathHelper.Clamp(this.initialIntegral, this.outputMin, this.outputMax);

                // derivative action
                double rawResult = this.currentValue - this.previousValue;
                // The derivative uses the change of the input rather than of the error and is
                // subtracted at the end, so a setpoint change alone adds no derivative term.
                initialDerivative = this.GainDerivative * (rawResult / timeDiff);
            }

            this.lastCycleTimestamp = newTimestamp;
            this.previousValue = this.currentValue;

            // Example: setpoint 10, input 8, previous input 7, Kp 1.5, Ki 0.5, Kd 0.1, integral 0
            // and 0.5 s since the last cycle: the integral becomes 0.5, the derivative 0.2, and
            // the result is 3.0 + 0.5 − 0.2 = 3.3 before clamping.
            return MathHelper.Clamp(this.GainProportional * error + this.initialIntegral - initialDerivative, this.outputMin, this.outputMax);
        }
    }

    internal sealed class PIDBlockFactory : RuntimeBlockFactory
    {
        public static PIDBlockFactory Instance = new PIDBlockFactory();

        private PIDBlockFactory() : base(PIDBlock.Type)
        { }

        internal override RuntimeBlock CreateRuntimeBlock(RuntimeWorkflowModel workflow, INotifyInitialized declarer, Guid instanceId, object owner, WorkflowScheduleModes scheduleModes, Guid scheduleId)
        {
            return new PIDRuntimeBlock(workflow, declarer, instanceId, owner, scheduleModes, scheduleId);
        }
    }

    internal partial class PIDRuntimeBlock : TimedRuntimeBlock
    {
        /// <summary>
        /// Shared by RunInternal and OnTimerElapsed, so input updates, resets and a cycle never
        /// interleave.
        /// </summary>
        private readonly object syncRoot = new object();

        private PIDConfig pidConfig;
        /// <summary>
        /// Set once a process value arrives; until then timer ticks only restart the cycle timing.
        /// </summary>
        private bool valuesInputsActive;

        public PIDRuntimeBlock(RuntimeWorkflowModel workflowModel, INotifyInitialized declarer, Guid instanceGuid, object owningBlock, WorkflowScheduleModes scheduleMode, Guid scheduleId)
            : base(workflowModel, declarer, PIDBlock.Type, instanceGuid, owningBlock, scheduleMode, scheduleId)
        { }

        protected override bool RunInternal(object initiator, object initiatorDescriptor, RuntimePort remoteInitiator, out List<RuntimeBlock> waitingForBlocks, ref bool blockRequestedReschedule)
        {
            waitingForBlocks = null;

            lock (syncRoot)
            {
                // The setpoint is matched through the port descriptor of SetpointInValuePort,
                // while the process value is matched through ProcessValueInPort itself.
                if (initiatorDescriptor == PIDBlock.SetpointInValuePort.PortDescriptor)
                {
                    var setpointPort = (RuntimeDataPort<double>)initiator;
                    pidConfig.SetPoint = setpointPort.CurrentValue;
                }
                else if (initiatorDescriptor == PIDBlock.ProcessValueInPort)
                {
                    var processValuePort = (RuntimeDataPort<double>)initiator;
                    pidConfig.InputValue = processValuePort.CurrentValue;
                    this.valuesInputsActive = true;
                }
                else if (initiatorDescriptor == CommonPorts.ResetTriggerPort)
                {
                    pidConfig.InitializePid();
                }
            }

            return true;
        }

        protected override void OnPortCreated(RuntimePort port)
        {
            base.OnPortCreated(port);
            // Creating a port, connecting a port, or creating one of the listed properties each
            // reruns UpdateConfigIfAvailable.
            this.UpdateConfigIfAvailable();
        }

        protected override void OnPortConnected(WorkflowConnection<RuntimePort> connection)
        {
            base.OnPortConnected(connection);
            this.UpdateConfigIfAvailable();
        }

        protected override void OnPropertyCreated(RuntimeBlockProperty property)
        {
            base.OnPropertyCreated(property);
            if (property.Descriptor == PIDBlock.PropGainPropProperty ||
                property.Descriptor == PIDBlock.PropGainIntProperty ||
                property.Descriptor == PIDBlock.PropGainDerProperty ||
                property.Descriptor == PIDBlock.PropOutputUpperBoundProperty ||
                property.Descriptor == PIDBlock.PropOutputLowerBoundProperty ||
                property.Descriptor == PIDBlock.PropSampleTimeProperty ||
                property.Descriptor == PIDBlock.PropOutputResolutionProperty ||
                property.Descriptor.Equals(PIDBlock.SetpointInValuePort.PropertyDescriptor)
               )
            {
                this.UpdateConfigIfAvailable();
            }
        }

        protected override void OnTimerElapsed(long eventTimeInMicros)
        {
            lock (syncRoot)
            {
                // No configuration yet, so the tick does nothing.
                if (pidConfig == null)
                {
                    return;
                }

                if (!this.Enabled || !this.valuesInputsActive)
                {
                    // pid not enabled or input ports not available
                    pidConfig.RestartPid();
                    return;
                }

                // compare set point with process value (avoid oscillation)
                double setPoint = pidConfig.SetPoint;
                // The deadband check reads the port's current value now, while the cycle itself
                // uses the InputValue last stored by RunInternal.
                double processValue = this.GetDataPortCurrentValue<double, double>((DataPortDescriptor<double, double>)PIDBlock.ProcessValueInPort);
                double deltaOutput = Math.Abs(setPoint - processValue);

                // Example: setpoint 20 and process value 19.4 differ by 0.6, so no cycle runs and
                // the output keeps its value.
                if (deltaOutput >= 1.0)
                {
                    double pidResult = pidConfig.CalculatePidCycle();

                    RuntimeDataPort<double> outPort = GetPort<double, double>((DataPortDescriptor<double, double>)PIDBlock.PIDOutPort);
                    if (outPort != null)
                    {
                        // The port is written only when the result differs from its current value.
                        if (Math.Abs(outPort.CurrentValue - pidResult) > double.Epsilon)
                        {
                            outPort.SetValueFromOwner(this, pidResult);
                        }
                    }
                }
                else
                {
                    // process value at setpoint -> restart pid controller, otherwise clipping of integral part at out of bounds setpoint
                    pidConfig.RestartPid();
                }
            }
        }

        private double GetSetpointValue()
        {
            double result;
            // The setpoint property is preferred, and the setpoint port is read only when no such
            // property exists.
            var pidBlockProcessValueInProperty = GetProperty(PIDBlock.SetpointInValuePort.PropertyDescriptor) as RuntimeBlockProperty<double>;
            if (pidBlockProcessValueInProperty != null)
            {
                result = pidBlockProcessValueInProperty.Value;
            }
            else
            {
                var processValueDataPort = (RuntimeDataPort<double>)GetPort(PIDBlock.SetpointInValuePort.PortDescriptor);
                result = processValueDataPort.CurrentValue;
            }


            return result;
        }
    }
}
