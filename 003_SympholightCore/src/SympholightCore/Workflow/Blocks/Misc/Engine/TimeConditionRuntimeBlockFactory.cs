/*
 * Creates TimeConditionRuntimeBlock instances for TimeConditionBlock.Type. Each block receives the
 * IDateTimeProvider given to the factory's constructor, so every block it builds reads the current
 * time from that one provider.
 */
using System;
using Torverex.Base.Utils;
using SympholightCore.Workflow.Blocks.Misc.Model;
using SympholightCore.Workflow.Engine;
using SympholightCore.Workflow.Model;

namespace SympholightCore.Workflow.Blocks.Misc.Engine
{
    internal sealed class TimeConditionRuntimeBlockFactory : RuntimeBlockFactory
    {
        private readonly IDateTimeProvider _dateTimeProvider;

        public TimeConditionRuntimeBlockFactory(IDateTimeProvider dateTimeProvider) : base(TimeConditionBlock.Type)
        {
            // Held for the factory's lifetime and passed on unchanged to each created block.
            _dateTimeProvider = dateTimeProvider;
        }

        internal override RuntimeBlock CreateRuntimeBlock(RuntimeWorkflowModel workflowModel, INotifyInitialized runtimeWorkflow, Guid id,
            Object manufacturingState, WorkflowScheduleModes scheduleMode, Guid scheduleBlockId)
        {
            return new TimeConditionRuntimeBlock(workflowModel, runtimeWorkflow, id,
                manufacturingState, scheduleMode, scheduleBlockId, _dateTimeProvider);
        }
    }
}
