namespace SympholightCore.Workflow.Engine
{
    /// <summary>
    /// Texts of the workflow engine.
    /// </summary>
    internal static class WorkflowEngineStrings
    {
        public const string block_CannotChangeStateDuring = "The property cannot be changed from the designer while the block runs.";
        public const string block_CannotChangeStateDuringNoDesign = "The property can only be changed by its own block.";
    }
}
