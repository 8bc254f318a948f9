/*
 * Evaluates an astronomic condition through the AstronomicRuntimeBlock base class at three points:
 * once after initialization, on timer ticks at most once per second, and whenever a run is started
 * from the Trigger descriptor. Only the Trigger path writes the evaluated bool to the Result port.
 * The initialization and timer paths discard the returned value here.
 */
using System;
using System.Collections.Generic;
using Torverex.Base.Utils;
using SympholightCore.AppConfiguration;
using SympholightCore.Workflow.Blocks.Misc.Engine;
using SympholightCore.Workflow.Blocks.Misc.Model;
using SympholightCore.Workflow.Engine;
using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.Descriptors;

namespace A
{
    internal sealed class AstronomicConditionRuntimeBlock : AstronomicRuntimeBlock
    {
        public AstronomicConditionRuntimeBlock(RuntimeWorkflowModel workflowModel, INotifyInitialized notifyInitialized, Guid blockId, object designTimeBlockIdentifier, DateTimeProvider synchronizedDateTimeProvider, WorkflowScheduleModes scheduleMode, Guid scheduleInstance) : base(workflowModel, notifyInitialized, AstronomicConditionBlock.Type, blockId, designTimeBlockIdentifier, scheduleMode, scheduleInstance, synchronizedDateTimeProvider)
        {
            this.resultPort = base.GetPort(AstronomicConditionBlock.Result);
        }

        protected override void OnInitialized()
        {
            base.OnInitialized();
            this.EvaluateAstronomicEvents();
        }

        protected override void OnTimerElapsed(long eventTimeInMicros)
        {
            long microseconds = HighResolutionCounter.Microseconds;
            // Throttle of 1,000,000 µs, which is one second. For example, with the last update at
            // 5,000,000 µs, a tick at 5,400,000 is skipped and one at 6,000,000 evaluates.
            // lastUpdateMicros starts at 0.
            if (microseconds >= this.lastUpdateMicros + 1000000L)
            {
                this.lastUpdateMicros = microseconds;
                this.EvaluateAstronomicEvents();
            }
        }

        protected override bool RunInternal(object initiator, object initiatorDescriptor, RuntimePort remoteInitiator, out List<RuntimeBlock> waitingForBlocks, ref bool blockRequestedReschedule)
        {
            waitingForBlocks = null;
            // Runs started by any other initiator leave the output port as it was.
            if (initiatorDescriptor == AstronomicConditionBlock.Trigger)
            {
                bool value = this.EvaluateAstronomicEvents();
                this.resultPort.SetValueFromOwner(this, value);
            }
            return true;
        }

        private readonly RuntimeDataPort<bool> resultPort;

        private long lastUpdateMicros;
    }
}
