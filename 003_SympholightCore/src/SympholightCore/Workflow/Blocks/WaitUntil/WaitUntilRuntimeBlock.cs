/*
 * Holds an "on" output high for a set delay after each trigger. A trigger computes a deadline from
 * the current microsecond counter, sets isOn and fires the started event. OnTimerElapsed sets isOn
 * back to false and fires the done event on the first tick past that deadline. The delay comes
 * from the delay input port during a run, or from the delay property when that is created or
 * changed. OnDelayChanged clamps the delay to the range attribute of its descriptor before storing
 * it.
 */
using System;
using Torverex.Base;
using Torverex.Base.Utils;
using SympholightCore.Workflow.Engine;
using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.Descriptors;
using A;
using System.Collections.Generic;

namespace SympholightCore.Workflow.Blocks.WaitUntil
{
    internal sealed class WaitUntilRuntimeBlock : RuntimeBlock
    {
        private readonly RuntimeDataPort<bool> isOn;
        private readonly IRuntimeEventPort startedPort;
        private readonly IRuntimeEventPort donePort;
        /// <summary>
        /// Range attribute of the delay descriptor, whose Min and Max bound every accepted delay.
        /// </summary>
        private readonly BlockPropertyValueRangeAttribute delayProp;
        /// <summary>
        /// Delay in seconds: 1.0 until a property or port supplies a value, and 0.1 once a delay
        /// port is created.
        /// </summary>
        private double delay;
        /// <summary>
        /// Deadline in microseconds; long.MaxValue means no wait is pending, so OnTimerElapsed
        /// never fires the done event.
        /// </summary>
        private long waitForMicroseconds = long.MaxValue;

        public WaitUntilRuntimeBlock(
                                    RuntimeWorkflowModel owner,
                                    INotifyInitialized notifier,
                                    Guid blockID, object blockDescriptorInstance,
                                    WorkflowScheduleModes scheduleMode,
                                    Guid scheduleModeGroupId,
                                    string identifier = null
                                    )
            : base(owner,
                   notifier,
                   TimeDelayBlockDescriptors.Definition,
                   blockID,
                   blockDescriptorInstance,
                   scheduleMode,
                   scheduleModeGroupId,
                   identifier)
        {
            this.isOn = this.GetPort<bool, bool>(TimeDelayBlockDescriptors.IsOnOutput);
            this.startedPort = (IRuntimeEventPort)GetPort(TimeDelayBlockDescriptors.StartedOutput);
            this.donePort = (IRuntimeEventPort)GetPort(TimeDelayBlockDescriptors.FinishedOutput);

            this.delay = 1.0;
            this.delayProp = (BlockPropertyValueRangeAttribute)TimeDelayBlockDescriptors.DelayTimeInput.
                PropertyDescriptor.GetAttribute(BlockPropertyValueRangeAttribute.AttributeID);
        }

        protected override bool RunInternal(
                                            object initiator,
                                            object initiatorDescriptor,
                                            RuntimePort remoteInitiator,
                                            out List<RuntimeBlock> waitingForBlocks,
                                            ref bool blockRequestedReschedule
                                            )
        {
            waitingForBlocks = null;

            if (initiatorDescriptor == TimeDelayBlockDescriptors.TriggerInput)
            {
                // E.g. a 2.5 s delay adds 2,500,000 µs, so a counter reading of 10,000,000 gives a
                // deadline of 12,500,000; a new trigger before then replaces the deadline and
                // fires started again.
                this.waitForMicroseconds = HighResolutionCounter.Microseconds + (long)(this.delay * 1e6);
                this.isOn.SetValueFromOwner(this, true);
                this.startedPort.TriggerEvent();
            }
            else if (initiatorDescriptor == TimeDelayBlockDescriptors.DelayTimeInput.PortDescriptor)
            {
                // Here the initiator is the delay port itself, so its current value is read
                // directly.
                double value = ((RuntimeDataPort<double>)initiator).CurrentValue;

                OnDelayChanged(value);
            }

            return true;
        }

        private void OnDelayChanged(double delayValue)
        {
            // Min.CompareTo(value) > 0 means the value is below the minimum.
            if (((IComparable)this.delayProp.Min).CompareTo(delayValue) > 0)
            {
                // values below the minimum are unsupported - reset to 0.1 sec
                delayValue = 0.1;
                _notifier.Warn("Wait Until block '" + DisplayName + OPS.K(108869));
            }

            // This check runs on the value left by the minimum check, so a reset to 0.1 is also
            // bounded by Max.
            if (((IComparable)this.delayProp.Max).CompareTo(delayValue) < 0)
            {
                delayValue = (double)this.delayProp.Max;
                _notifier.Warn("Wait Until block '" + DisplayName +
                    OPS.K(109017) +
                    string.Format(OPS.K(109151), delayValue) +
                    OPS.K(7788));
            }

            // Only the stored delay changes; a wait already running keeps the deadline computed at
            // its trigger.
            this.delay = delayValue;
        }

        protected override void OnPortCreated(RuntimePort port)
        {
            base.OnPortCreated(port);

            if (port.PortDescriptor == TimeDelayBlockDescriptors.DelayTimeInput.PortDescriptor)
            {
                // Creating the delay port resets the delay to 0.1 until the port delivers a value.
                this.delay = 0.1;
            }
        }

        protected override void OnPropertyChanged(RuntimeBlockProperty property)
        {
            base.OnPropertyChanged(property);
            if (TimeDelayBlockDescriptors.DelayTimeInput.PropertyDescriptor == property.Descriptor)
            {
                // The property value is unboxed straight to double.
                OnDelayChanged((double)property.Value);
            }

        }

        protected override void OnPropertyCreated(RuntimeBlockProperty property)
        {
            base.OnPropertyCreated(property);
            if (TimeDelayBlockDescriptors.DelayTimeInput.PropertyDescriptor == property.Descriptor)
            {
                OnDelayChanged((double)property.Value);
            }
        }

        protected override void OnTimerElapsed(long eventTimeInMicros)
        {
            // The comparison is strict: with a deadline of 12,500,000, a tick at exactly that time
            // does not finish the wait, and the next later tick does.
            if (eventTimeInMicros > this.waitForMicroseconds)
            {
                // Resetting to long.MaxValue makes the done event fire only once per trigger.
                this.waitForMicroseconds = long.MaxValue;
                this.isOn.SetValueFromOwner(this, false);
                this.donePort.TriggerEvent();
            }
        }
    }

    internal sealed class WaitUntilRuntimeBlockFactory : RuntimeBlockFactory
    {
        private WaitUntilRuntimeBlockFactory() : base(TimeDelayBlockDescriptors.Definition)
        {
        }

        internal override RuntimeBlock CreateRuntimeBlock(
                                                          RuntimeWorkflowModel owner,
                                                          INotifyInitialized notifier,
                                                          Guid blockID,
                                                          object blockDescriptorInstance,
                                                          WorkflowScheduleModes scheduleMode,
                                                          Guid scheduleModeGroupId)
        {
            return new WaitUntilRuntimeBlock(owner, notifier, blockID, blockDescriptorInstance, scheduleMode, scheduleModeGroupId);
        }

        /// <summary>
        /// The single shared factory; its private constructor allows no other instance.
        /// </summary>
        public static WaitUntilRuntimeBlockFactory Instance = new WaitUntilRuntimeBlockFactory();
    }
}
