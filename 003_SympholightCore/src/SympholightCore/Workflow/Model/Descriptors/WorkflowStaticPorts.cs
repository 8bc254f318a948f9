namespace SympholightCore.Workflow.Model.Descriptors
{
    /// <summary>
    /// Ports that several block types share.
    /// </summary>
    public static class WorkflowStaticPorts
    {
        /// <summary>
        /// Event input that makes a device control block stop what it is doing.
        /// </summary>
        public static readonly EventInPortDescriptor s_AbortPortDescriptor = new EventInPortDescriptor("Abort", "Abort");
    }
}
