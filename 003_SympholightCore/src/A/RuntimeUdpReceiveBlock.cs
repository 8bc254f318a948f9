using System;
using SympholightCore.Workflow.Engine;
using SympholightCore.Workflow.Model;

namespace A
{
    internal sealed partial class RuntimeUdpReceiveBlock
    {
        /// <summary>
        /// The block binds to the pool once its address and port properties are set.
        /// </summary>
        public RuntimeUdpReceiveBlock(RuntimeWorkflowModel owner, INotifyInitialized notifyInitialized, Guid blockId, object designTimeBlockIdentifier, UdpSocketPool socketPool, WorkflowScheduleModes scheduleMode, Guid scheduleInstance)
            : base(owner, notifyInitialized, UdpReceiverBlockDefinition.Type, blockId, designTimeBlockIdentifier, scheduleMode, scheduleInstance)
        {
            this.socketPool = socketPool;
            this.messagePort = this.GetPort<string, string>(UdpReceiverBlockDefinition.afl);
            this.senderAddressPort = this.GetPort<string, string>(UdpReceiverBlockDefinition.D);
            this.senderPortPort = this.GetPort<long, long>(UdpReceiverBlockDefinition.afm);
            this.receivedPort = (RuntimeEventOutPort)this.GetPort(UdpReceiverBlockDefinition.ReceivedEventPort);
        }
    }
}
