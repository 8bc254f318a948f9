namespace SympholightCore.Workflow.Properties
{
    /// <summary>
    /// Texts shown on workflow blocks.
    /// </summary>
    internal static class Strings
    {
        public const string Workflow_NextEvent = "Next event: ";

        public const string Workflow_NeverFires = "Never fires";

        public const string Workflow_InvalidTrigger = "Invalid trigger";
    }
}
