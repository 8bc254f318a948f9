namespace SympholightCore.Workflow.Engine
{
    using SympholightCore.Workflow.Model;
    using SympholightCore.Workflow.Model.Descriptors;

    /// <summary>
    /// Describes an event sending port, which may only be connected to <see cref="RuntimeEventInPort" />.
    /// </summary>
    internal sealed class RuntimeEventOutPort : RuntimePort, IRuntimeEventPort, Torverex.Utils.IEngineStartable, A.IRuntimeEventOutPort
    {
        bool A.IRuntimeEventOutPort.Trigger() => Trigger();

        IPortAttribute A.IRuntimeEventOutPort.GetAttribute(int attributeId) => GetAttribute(attributeId);

        /// <summary>
        /// Serializes concurrent Fire calls on this port so that one send over all connections
        /// finishes before the next begins.
        /// </summary>
        private readonly object sendLock = new object();

        /// <summary>
        /// Creates a new instance of <see cref="RuntimeEventOutPort" />.
        /// </summary>
        /// <param name="owner">The owner block of the port.</param>
        /// <param name="descriptor">The descriptor describing the port.</param>
        /// <param name="attributes">Attributes associated with the port.</param>
        public RuntimeEventOutPort(RuntimeBlock owner, EventOutPortDescriptor descriptor, IPortAttribute[] attributes)
            : base(owner, (PortDescriptor)descriptor, attributes)
        {
        }

        /// <summary>
        /// Clocks all connections of this Port sending it's signal to all connections, connected to it.
        /// </summary>
        /// <returns>
        /// Something indicating exectution status.
        /// </returns>
        /// <remarks>This code will return false, if the block Owner has pauses all executions.</remarks>
        public bool Trigger()
        {
            bool flag = false;
            // While the workflow is paused nothing is sent and false is returned, so callers
            // cannot tell a pause from a refused event.
            if (!this.Owner.Owner.WorkflowPaused)
            {
                lock (this.sendLock)
                    flag = this.SendToConnections();
            }
            return flag;
        }

        bool IRuntimeEventPort.TriggerEvent()
        {
            return this.Trigger();
        }

        bool Torverex.Utils.IEngineStartable.TryStart()
        {
            return this.Trigger();
        }

        /// <summary>
        /// Implements the body of sending an event to each connected block's event port, blocking concurrent senders.
        /// </summary>
        /// <returns>Whatever was returned from <see cref="RuntimeEventInPort.ReceiveEvent" />.</returns>
        private bool SendToConnections()
        {
            // Every connection is tried even after one refuses, and the overall result is true
            // only if all receivers accepted. With no connections the result is true.
            bool flag = true;
            for (int index = 0; index < this.Connections.Count; ++index)
            {
                RuntimeConnection connection = this.Connections[index];
                if (connection.InPort is RuntimeEventInPort inPort)
                {
                    // The connection is stamped before delivery, so the time records when sending
                    // began even if the receiver is slow.
                    connection.LastSetTime = Torverex.Base.Utils.HighResolutionCounter.Microseconds;
                    if (!inPort.ReceiveEvent(this))
                        flag = false;
                }
            }
            return flag;
        }
    }
}
