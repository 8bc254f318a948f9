using System;
using System.Collections.Generic;
using Torverex.Base.Utils;
using SympholightCore.Workflow.Blocks.Utility.Model;
using SympholightCore.Workflow.Engine;
using SympholightCore.Workflow.Model;

namespace SympholightCore.Workflow.Blocks.Misc.Runtime
{
    using Math = System.Math;

    internal sealed class PulseGeneratorBlockFactory : RuntimeBlockFactory
    {
        /// <summary>
        /// The singleton instance of this factory.
        /// </summary>
        public static PulseGeneratorBlockFactory Instance = new PulseGeneratorBlockFactory();

        /// <summary>Hidden <c>ctor</c>. Must set base class attribute accordingly.</summary>
        private PulseGeneratorBlockFactory()
            : base(PulseGeneratorBlock.Type)
        { }

        /// <summary>Creates a runtime instance of a pulse generator block.</summary>
        /// <returns>instance of <see cref="PulseGeneratorRuntimeBlock"/></returns>
        internal override RuntimeBlock CreateRuntimeBlock(RuntimeWorkflowModel workflow, INotifyInitialized declarer, Guid instanceId, object owner, WorkflowScheduleModes scheduleModes, Guid scheduleId)
        {
            return new PulseGeneratorRuntimeBlock(workflow, declarer, instanceId, owner, scheduleModes, scheduleId);
        }
    }

    internal partial class PulseGeneratorRuntimeBlock : RuntimeBlock
    {
        private readonly RuntimeEventOutPort pulseOut;
        /// <summary>
        /// Static, so every instance of this block would share this field.
        /// </summary>
        private static long duty;
        private long onTimeInMicros;
        private long beginOfOnTimeInMicros;
        private long beginOfOnTimeCounter;
        private bool restartAtTrigger;
        private long bypassTimer;

        public PulseGeneratorRuntimeBlock(RuntimeWorkflowModel workflow, INotifyInitialized declarer, Guid instanceId, object owner, WorkflowScheduleModes scheduleModes, Guid scheduleId)
            : base(workflow, declarer, PulseGeneratorBlock.Type, instanceId, owner, scheduleModes, scheduleId)
        {
            pulseOut = (RuntimeEventOutPort)GetPort(PulseGeneratorBlock.PulseOutput);
            UpdateCycleDuration(((RuntimeBlockProperty<double>)GetProperty(PulseGeneratorBlock.DutyCycleInputDescriptor)).Value);
        }

        protected override void OnPropertyChanged(RuntimeBlockProperty property)
        {
            if (property.Descriptor == PulseGeneratorBlock.DutyCycleInputDescriptor)
            {
                this.UpdateCycleDuration(((RuntimeBlockProperty<double>)property).Value);
            }
            if (property.Descriptor == PulseGeneratorBlock.RestartAtTriggerInputDescriptor)
            {
                restartAtTrigger = ((RuntimeBlockProperty<bool>)property).Value;
            }
        }

        protected override bool RunInternal(object initiator, object initiatorDescriptor, RuntimePort remoteInitiator, out List<RuntimeBlock> waitingForBlocks, ref bool blockRequestedReschedule)
        {
            waitingForBlocks = null;
            return true;
        }

        protected override void OnTimerElapsed(long eventTimeInMicros)
        {
            // beginOfOnTimeCounter holds the next pulse time in microseconds. A value of zero
            // means the first tick starts a new oscillation. A period of zero sends no pulse.
            if (onTimeInMicros != 0 && beginOfOnTimeCounter <= eventTimeInMicros)
            {
                if (beginOfOnTimeInMicros <= 0)
                {
                    // timer not yet active -> initialize with timer firing
                    beginOfOnTimeInMicros = eventTimeInMicros; // restart oscillation
                }
                // Aligns to the grid of periods from the start. For example, begin 0, period
                // 1000000, event 2300000 gives n=2, and the next pulse is at 3000000.
                beginOfOnTimeCounter = CalculateNextPeriodStart(eventTimeInMicros, beginOfOnTimeInMicros, onTimeInMicros);
                // The tick that starts an oscillation fires only when restartAtTrigger is set.
                // Later ticks always fire.
                if (beginOfOnTimeInMicros != eventTimeInMicros || restartAtTrigger)
                {
                    pulseOut.Trigger();
                }
            }
            bypassTimer++;
        }

        protected override void OnEnabledChanged(bool newEnabledState)
        {
            if (newEnabledState)
            {
                beginOfOnTimeInMicros = 0; // restart one shot
                beginOfOnTimeCounter = 0; // force new beginOfOnTimeCounter
            }

        }

        private static long CalculateNextPeriodStart(long firedTimerTime, long periodBegin, long targetInterval)
        {
            long n = (firedTimerTime - periodBegin) / targetInterval;
            return periodBegin + (n * targetInterval) + targetInterval;
        }

        private void UpdateCycleDuration(double newCycleDuration)
        {
            // The period is rounded to 0.1 s and converted to microseconds. For example, 1.26
            // becomes 1.3, which gives 1300000.
            onTimeInMicros = (long)(Math.Round(newCycleDuration, 1) * 1000000);
            // Zeroing both times restarts the oscillation on the next tick with the new period.
            beginOfOnTimeInMicros = 0;
            beginOfOnTimeCounter = 0;
        }
    }
}
