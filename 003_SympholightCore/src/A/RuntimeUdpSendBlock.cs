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
        public RuntimeUdpSendBlock(RuntimeWorkflowModel model, INotifyInitialized initializer, Guid id, object data, UdpSocketPool socketPool, WorkflowScheduleModes scheduleMode, Guid parentId)
            : base(model, initializer, UdpSenderBlockDefinition.Type, id, data, scheduleMode, parentId)
        {
            this.socketPool = socketPool;
            this.client = new UdpClient();
            this.sentPort = (RuntimeEventOutPort)this.GetPort(UdpSenderBlockDefinition.SentEventPort);
        }
    }
}
