namespace SympholightCore.Workflow.Engine
{
    using SympholightCore.Workflow.Model;

    /// <summary>
    /// Wired up connections that point from output ports to input ports.
    /// </summary>
    internal sealed class RuntimeConnection : WorkflowConnection<RuntimePort>
    {
        /// <summary>
        /// Timestamp in the units of the counter used by the ports; zero means the out port has not
        /// set a value over this connection yet.
        /// </summary>
        private long lastSetTime;

        /// <summary>
        /// Creates a new instance of <see cref="RuntimeConnection"/> that connects <paramref name="outPort"/> with
        /// <paramref name="inPort"/>.
        /// </summary>
        /// <param name="outPort">The port to connect with <paramref name="inPort"/>.</param>
        /// <param name="inPort">The port to connect with <paramref name="outPort"/>.</param>
        public RuntimeConnection(RuntimePort outPort, RuntimePort inPort)
            : base(outPort, inPort) => this.LastSetTime = 0L;

        /// <summary>
        /// Gets or sets the time when <see cref="WorkflowConnection{T}.OutPort"/> has set its value the last time
        /// </summary>
        public long LastSetTime
        {
            get => this.lastSetTime;
            set => this.lastSetTime = value;
        }
    }
}
