/*
 * Wraps a PIDControl in a workflow block. Port events handled by RunInternal feed the setpoint and
 * the measured value, or reset the controller. Timer ticks in OnTimerElapsed compute a new output
 * and write it to the Output port. Both paths run under countLock, so a tick never sees a
 * half-applied input. Creating ports, connections, and the gain, limit, sample-time, tolerance and
 * setpoint properties all lead to CreateController.
 */
using System;
using System.Collections.Generic;
using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.Descriptors;
using SympholightCore.Workflow.Engine;
using Torverex.Base.Utils;

namespace SympholightCore.Control
{
    partial class PIDMuster : ExtendedRuntimeBlock
    {
        private PIDControl _pidControl;
        /// <summary>
        /// Stays false until the first actual value arrives through RunInternal. Until then ticks
        /// only restart the controller's time base.
        /// </summary>
        private bool _ActualValueRead = false;
        readonly Object countLock = new object();

        public PIDMuster(RuntimeWorkflowModel activeWorkflow, INotifyInitialized notifier, Guid blockId,
            object blockDescriptor, WorkflowScheduleModes scheduleMode, Guid scheduleBlockId)
            : base(activeWorkflow, notifier, PidDescriptors.Block, blockId, blockDescriptor, scheduleMode, scheduleBlockId) { }

        protected override bool RunInternal(object initiator, object initiatorDescriptor,
            RuntimePort remoteInitiator, out List<RuntimeBlock> waitingForBlocks, ref bool blockRequestedReschedule)
        {
            waitingForBlocks = null;
            lock (countLock)
            {
                if (initiatorDescriptor == PidDescriptors.SetPoint.PortDescriptor)
                {
                    // The initiator is the port itself, so its current value becomes the
                    // controller's setpoint.
                    RuntimeDataPort<double> setPointPort = (RuntimeDataPort<double>)initiator;
                    _pidControl.SetPoint = setPointPort.CurrentValue;
                }
                else if (initiatorDescriptor == PidDescriptors.ActualValue)
                {
                    RuntimeDataPort<double> actualValue = (RuntimeDataPort<double>)initiator;
                    _pidControl.MeasuredValue = actualValue.CurrentValue;
                    _ActualValueRead = true; //Erster Aktualwert eingetroffen
                }
                else
                {
                    if (initiatorDescriptor == CommonPortDescriptors.Reset)
                    {
                        // Reset clears the integral and restarts the timing.
                        _pidControl.Off();
                    }
                }
            }
            return true;
        }

        protected override void OnPortCreated(RuntimePort port)
        {
            base.OnPortCreated(port);
            CreateController();
        }

        protected override void OnPortConnected(WorkflowConnection<RuntimePort> connection)
        {
            base.OnPortConnected(connection);
            CreateController();
        }

        protected override void OnPropertyCreated(RuntimeBlockProperty property)
        {
            base.OnPropertyCreated(property);

            if (property.Descriptor == PidDescriptors.GainProportional || 
                property.Descriptor == PidDescriptors.GainIntegral || 
                property.Descriptor == PidDescriptors.GainDerivative ||
                property.Descriptor == PidDescriptors.AntiWindUpMin ||
                property.Descriptor == PidDescriptors.AntiWindUpMax ||
                property.Descriptor == PidDescriptors.SampleTime ||
                property.Descriptor == PidDescriptors.Tolerance || 
                property.Descriptor.Equals(PidDescriptors.SetPoint.PropertyDescriptor))
            {
                CreateController();
            }
        }

        protected override void OnTimerElapsed(long eventTimeInMicros)
        {
            lock (countLock)
            {
                // Ticks do nothing while no controller exists.
                if (_pidControl != null)
                {
                    if (Enabled && _ActualValueRead)
                    {
                        double setpoint = _pidControl.SetPoint;
                        // The deviation check uses the port value read now, while UpdatePID
                        // computes with the measured value last stored by RunInternal.
                        double actual = ReadValue<double, double>(PidDescriptors.ActualValue);

                        // Deviations below 1 do not recompute the output. Example: setpoint 20 and
                        // actual 19.5 differ by 0.5, so only ResetPID runs and no time inside the
                        // band adds to the integral.
                        if (Math.Abs(setpoint - actual) >= 1)
                        {
                            double result = _pidControl.UpdatePID();

                            RuntimeDataPort<double> prop = GetPort<double, double>(PidDescriptors.Output);
                            // The output is written only when it differs from the port's current
                            // value, which avoids redundant updates downstream.
                            if (prop != null && Math.Abs(prop.CurrentValue - result) > Double.Epsilon)
                            {
                                prop.SetValueFromOwner(this, result);
                            }
                        }
                        else
                        {
                            _pidControl.ResetPID();
                        }
                    }
                    else
                    {
                        _pidControl.ResetPID(); //integral anhalten
                    }
                }
            }
        }

        private double ReadValue()
        {
            double val;

            // Prefers the SetPoint property when the block has one. Otherwise it falls back to the
            // current value of the SetPoint port.
            RuntimeBlockProperty<double> propDescr = GetProperty(PidDescriptors.SetPoint.PropertyDescriptor) as RuntimeBlockProperty<double>;
            if (propDescr != null)
            {
                val = propDescr.Value; // Wird bei einlesen eines SetWerte in SetModel sofort übertragen
            }
            else
            {
                RuntimeDataPort<double> prop = (RuntimeDataPort<double>)GetPort(PidDescriptors.SetPoint.PortDescriptor);
                val = prop.CurrentValue;
            }
            return val;
        }
    }
}
