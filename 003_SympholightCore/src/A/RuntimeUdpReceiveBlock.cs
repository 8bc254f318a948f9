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
        public RuntimeUdpReceiveBlock(RuntimeWorkflowModel model, INotifyInitialized initializer, Guid id, object data, UdpSocketPool socketPool, WorkflowScheduleModes scheduleMode, Guid parentId)
            : base(model, initializer, UdpReceiverBlockDefinition.Type, id, data, scheduleMode, parentId)
        {
            this.socketPool = socketPool;
            this.messagePort = this.GetPort<string, string>(UdpReceiverBlockDefinition.afl);
            this.senderAddressPort = this.GetPort<string, string>(UdpReceiverBlockDefinition.D);
            this.senderPortPort = this.GetPort<long, long>(UdpReceiverBlockDefinition.afm);
            this.receivedPort = (RuntimeEventOutPort)this.GetPort(UdpReceiverBlockDefinition.ReceivedEventPort);
        }
    }
}
