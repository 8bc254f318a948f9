using System;
using System.Net.Sockets;
using SympholightCore.Workflow.Engine;
using SympholightCore.Workflow.Model;

namespace A
{
    internal sealed partial class RuntimeUdpSendBlock
    {
        /// <summary>
        /// The block's own client sends while no local port is set.
        /// </summary>
        public RuntimeUdpSendBlock(RuntimeWorkflowModel owner, INotifyInitialized notifyInitialized, Guid blockId, object designTimeBlockIdentifier, UdpSocketPool socketPool, WorkflowScheduleModes scheduleMode, Guid scheduleInstance)
            : base(owner, notifyInitialized, UdpSenderBlockDefinition.Type, blockId, designTimeBlockIdentifier, scheduleMode, scheduleInstance)
        {
            this.socketPool = socketPool;
            this.client = new UdpClient();
            this.sentPort = (RuntimeEventOutPort)this.GetPort(UdpSenderBlockDefinition.SentEventPort);
        }
    }
}
