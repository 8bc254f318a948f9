/*
 * Creates the runtime RDM sender blocks, passing each one the id, user data and schedule mode
 * requested by the engine together with the RDM dependencies held here.
 */
using Torverex.Contracts.Rdm;
using SympholightCore.Workflow.Blocks.Rdm.Model;
using SympholightCore.Workflow.Engine;
using SympholightCore.Workflow.Model;
using System;

namespace SympholightCore.Workflow.Blocks.Rdm.Engine
{
    /// <summary>
    /// Builds RdmSenderRuntimeBlock instances for RdmSenderBlockType.BlockType. Every block it builds shares
    /// the same command builder and the same IRdm instance.
    /// </summary>
    public sealed class RdmSenderRuntimeBlockFactory : RuntimeBlockFactory
    {
        private readonly IRdmCommandBuilder _rdmCommandBuilder;
        private readonly IRdm _rdm;

        public RdmSenderRuntimeBlockFactory(IRdmCommandBuilder rdmCommandBuilder, IRdm rdm)
            : base(A.RdmSenderBlockType.BlockType)
        {
            _rdmCommandBuilder = rdmCommandBuilder;
            _rdm = rdm;
        }

        internal override RuntimeBlock CreateRuntimeBlock(RuntimeWorkflowModel runtimeWorkflowModel, INotifyInitialized notifyInitialized, Guid id, object userData, WorkflowScheduleModes scheduleMode, Guid runtimeBlockIdentifier)
        {
            // ManufacturedType comes from the base class and is set from
            // A.RdmSenderBlockType.BlockType in the constructor, so every block created here
            // reports that type.
            return new RdmSenderRuntimeBlock(runtimeWorkflowModel, notifyInitialized, ManufacturedType, id, userData, scheduleMode, runtimeBlockIdentifier, _rdmCommandBuilder, _rdm);
        }
    }
}
