namespace Torverex.Base
{
    /// <summary>
    /// Names shared by the program's parts.
    /// </summary>
    public static class TORVEREXConstants
    {
        /// <summary>
        /// Logger section of the workflow engine; each block logs under it followed by its type.
        /// </summary>
        public const string WorkflowEngineLogSectionName = "WorkflowEngine";
    }
}
