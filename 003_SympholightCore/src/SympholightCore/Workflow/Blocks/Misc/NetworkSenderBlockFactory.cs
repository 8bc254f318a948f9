/*
 * Builds runtime network sender blocks for the sender block type passed to the base constructor.
 * It holds no state, and each created block makes its own UDP client and cipher objects, so blocks
 * from this factory never share a socket.
 */
namespace SympholightCore.Workflow.Blocks.Misc
{
    using System;
    using SympholightCore.Workflow.Blocks.Misc.Model;
    using SympholightCore.Workflow.Engine;
    using SympholightCore.Workflow.Model;

    internal sealed class NetworkSenderBlockFactory : RuntimeBlockFactory
    {
        public NetworkSenderBlockFactory()
            : base(NetworkSenderBlock.Type)
        {
        }

        internal override RuntimeBlock CreateRuntimeBlock(RuntimeWorkflowModel model, INotifyInitialized isInitializedCallback, Guid definitionId, object parent, WorkflowScheduleModes schedule, Guid instanceId)
        {
            return new RuntimeNetworkSenderBlock(model, isInitializedCallback, definitionId, parent, schedule, instanceId);
        }
    }
}
