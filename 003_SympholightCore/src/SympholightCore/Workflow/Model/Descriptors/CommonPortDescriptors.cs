namespace SympholightCore.Workflow.Model.Descriptors
{
    /// <summary>
    /// Input ports shared by several block types: the event input that makes a block run and the
    /// enable input the runtime block handles itself (see CommonDescriptors.EnablePort).
    /// </summary>
    public static class CommonPortDescriptors
    {
        public static readonly IPortDescriptor EventInput = new EventInPortDescriptor("EventIn", "Event");

        public static readonly IPortDescriptor EnableInput = CommonDescriptors.EnablePort;

        /// <summary>
        /// The event input that sets a block back to its start (the PID controller's integral).
        /// </summary>
        public static readonly IPortDescriptor Reset = new EventInPortDescriptor("Reset", "Reset");

        public static readonly IPortDescriptor EnabledIn = CommonDescriptors.EnablePort;

        public static readonly IPortDescriptor EnabledOut = CommonDescriptors.IsEnabledPort;
    }
}
