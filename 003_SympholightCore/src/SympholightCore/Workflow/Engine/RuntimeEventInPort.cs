namespace SympholightCore.Workflow.Engine
{
    using SympholightCore.Workflow.Model;
    using SympholightCore.Workflow.Model.Descriptors;

    /// <summary>
    /// Describes an event receiving port, which may only be connected to <see cref="RuntimeEventOutPort" />.
    /// </summary>
    internal sealed class RuntimeEventInPort : RuntimePort, IScriptInterpretation
    {
        /// <summary>
        /// Creates a new instance of <see cref="RuntimeEventInPort" />.
        /// </summary>
        /// <param name="owner">The owner block of the port.</param>
        /// <param name="descriptor">The descriptor describing the port.</param>
        /// <param name="attributes">Attributes associated with the port.</param>
        public RuntimeEventInPort(RuntimeBlock owner, EventInPortDescriptor descriptor, IPortAttribute[] attributes)
            : base(owner, (PortDescriptor)descriptor, attributes)
        {
        }

        /// <summary>
        /// Tell the port manager to pump a new event.
        /// </summary>
        /// <param name="connection">The out port on connection.</param>
        /// <returns>
        /// Something indicating what happened.
        /// </returns>
        public bool ReceiveEvent(RuntimeEventOutPort connection)
        {
            // The result comes directly from the owner's handling of the event, with the sending
            // out port given as the source.
            return this.Owner.Rerun((RuntimePort)this, (RuntimePort)connection);
        }
    }
}
