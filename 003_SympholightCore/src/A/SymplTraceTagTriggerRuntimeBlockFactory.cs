/*
 * Runtime factory that builds SymplTraceTagTriggerRuntimeBlock instances for
 * SymplTraceTagTriggerBlock.Type, giving each block the repository passed to the factory, so every
 * block it creates shares one SymplTraceInterfaceRepository.
 */
using Torverex.Devices.Interfaces.SymplTrace;
using SympholightCore.Workflow.Blocks.SymplTrace.Model;
using SympholightCore.Workflow.Engine;
using SympholightCore.Workflow.Model;
using System;

namespace A
{
    internal sealed class SymplTraceTagTriggerRuntimeBlockFactory : RuntimeBlockFactory
    {
        private readonly SymplTraceInterfaceRepository interfaceRepository;

        public SymplTraceTagTriggerRuntimeBlockFactory(SymplTraceInterfaceRepository repository) : base(SymplTraceTagTriggerBlock.Type) => interfaceRepository = repository;

        /// <summary>
        /// The ids and schedule mode pass through unchanged, and the repository is added as the
        /// last argument.
        /// </summary>
        internal override RuntimeBlock CreateRuntimeBlock(RuntimeWorkflowModel workflowModel, INotifyInitialized notifyInitialized, Guid blockId, object target, WorkflowScheduleModes scheduleModes, Guid parentId) => new SymplTraceTagTriggerRuntimeBlock(workflowModel, notifyInitialized, blockId, target, scheduleModes, parentId, interfaceRepository);
    }
}
