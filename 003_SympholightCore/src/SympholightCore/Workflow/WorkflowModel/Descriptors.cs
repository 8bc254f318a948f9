namespace SympholightCore.Workflow.WorkflowModel
{
    /// <summary>
    /// Texts that describe the workflow model.
    /// </summary>
    public static class Descriptors
    {
        /// <summary>
        /// Description of the persistent workflow model, used in log messages.
        /// </summary>
        public const string ModelDescription = "Workflow model";
    }
}
