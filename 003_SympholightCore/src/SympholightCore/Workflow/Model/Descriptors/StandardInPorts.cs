namespace SympholightCore.Workflow.Model.Descriptors
{
    /// <summary>
    /// Input ports shared by data-flow blocks.
    /// </summary>
    public static class StandardInPorts
    {
        /// <summary>
        /// An event here asks the block to run.
        /// </summary>
        public static readonly EventInPortDescriptor ExecutionRequest = new EventInPortDescriptor("ExecutionRequest", "Execute");
    }
}
