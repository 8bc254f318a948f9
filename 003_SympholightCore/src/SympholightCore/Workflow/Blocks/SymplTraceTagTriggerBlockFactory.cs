/*
 * Creates SymplTraceTagTriggerRuntimeBlock instances for the SymplTrace tag trigger block type.
 * Each one gets the repository given to the factory, so all blocks it creates share that
 * repository.
 */
using System;
using Torverex.Devices.Contracts.Internal.Interfaces.SymplTrace;
using SympholightCore.Workflow.Blocks.SymplTrace;
using SympholightCore.Workflow.Blocks.SymplTrace.Model;
using SympholightCore.Workflow.Engine;
using SympholightCore.Workflow.Model;

namespace SympholightCore.Workflow.Blocks
{
    internal sealed class SymplTraceTagTriggerBlockFactory : RuntimeBlockFactory
    {
        private readonly ISymplTraceInterfaceRepository _symplTraceTagRepository;

        public SymplTraceTagTriggerBlockFactory(ISymplTraceInterfaceRepository symplTraceTagRepository)
            : base(SymplTraceTagTriggerBlock.Type)
        {
            _symplTraceTagRepository = symplTraceTagRepository;
        }

        internal override RuntimeBlock CreateRuntimeBlock(RuntimeWorkflowModel model, INotifyInitialized notificationCallback, System.Guid id,
            object targetId, WorkflowScheduleModes scheduleMode, System.Guid targetCollectionId)
        {
            // A new block is built on every call, and the result is never null.
            return new SymplTraceTagTriggerRuntimeBlock(model, notificationCallback, id, targetId, scheduleMode, targetCollectionId, _symplTraceTagRepository);
        }
    }
}
