namespace SympholightCore.Workflow.Model.Descriptors
{
    /// <summary>
    /// Output ports shared by data-flow blocks.
    /// </summary>
    public static class StandardOutPorts
    {
        /// <summary>
        /// Raised when the block has run.
        /// </summary>
        public static readonly EventOutPortDescriptor ExecutionCompleted = new EventOutPortDescriptor("ExecutionCompleted", "Completed");
    }
}
