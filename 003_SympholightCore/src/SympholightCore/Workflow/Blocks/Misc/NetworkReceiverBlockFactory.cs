/*
 * Builds runtime network receiver blocks for the receiver block type passed to the base
 * constructor. The factory holds one UdpReceiverPort and hands that same instance to every block
 * it creates, so the port is shared by all of them and outlives each block.
 */
namespace SympholightCore.Workflow.Blocks.Misc
{
    using System;
    using SympholightCore.Workflow.Blocks.Misc.Model;
    using SympholightCore.Workflow.Engine;
    using SympholightCore.Workflow.Model;

    internal sealed class NetworkReceiverBlockFactory : RuntimeBlockFactory
    {
        /// <summary>
        /// Shared rather than owned: each receiver block only unregisters itself from it on destroy
        /// and never disposes it.
        /// </summary>
        private readonly UdpReceiverPort udpReceiverPort;

        public NetworkReceiverBlockFactory(UdpReceiverPort udpReceiverPort)
            : base(NetworkReceiverBlock.Type)
        {
            this.udpReceiverPort = udpReceiverPort;
        }

        internal override RuntimeBlock CreateRuntimeBlock(RuntimeWorkflowModel model, INotifyInitialized isInitializedCallback, Guid definitionId, object parent, WorkflowScheduleModes schedule, Guid instanceId)
        {
            return new RuntimeNetworkReceiverBlock(model, isInitializedCallback, definitionId, parent, this.udpReceiverPort, schedule, instanceId);
        }
    }
}
