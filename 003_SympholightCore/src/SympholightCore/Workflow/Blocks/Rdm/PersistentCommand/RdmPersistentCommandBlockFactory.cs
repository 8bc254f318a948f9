/*
 * Registers the RDM persistent command block type with the engine and creates its runtime
 * instances. Every block it creates receives the same template library manager that was given to
 * the factory.
 */
using Torverex.Contracts.Internal.RdmCommand;
using SympholightCore.Workflow.Engine;
using System;

namespace SympholightCore.Workflow.Blocks.Rdm.PersistentCommand
{
    internal sealed class RdmPersistentCommandBlockFactory : RuntimeBlockFactory
    {
        private readonly IRdmCommandTemplateLibraryManager m_rdmCommandManager;

        public RdmPersistentCommandBlockFactory(IRdmCommandTemplateLibraryManager rdmCommandManager)
            : base(RdmPersistentCommandBlockDescriptors.ManufacturedBlockType)
        {
            m_rdmCommandManager = rdmCommandManager;
        }

        internal override RuntimeBlock CreateRuntimeBlock(RuntimeWorkflowModel runtimeWorkflowModel,
            INotifyInitialized notifyInitialized, Guid id, object positionData,
            Workflow.Model.WorkflowScheduleModes scheduleMode, Guid parentInstance)
        {
            // ManufacturedType comes from the base class, set by the constructor to the
            // descriptor's block type.
            return new RdmPersistentCommandBlock(runtimeWorkflowModel, notifyInitialized, ManufacturedType, id,
                positionData, scheduleMode, parentInstance, m_rdmCommandManager);
        }
    }
}
