namespace SympholightCore.Workflow.Model
{
    /// <summary>
    /// Names of the property categories of the workflow's data blocks.
    /// </summary>
    internal static class WorkflowDataTypeCategoryRes
    {
        public const string VariableDataType = "Variable";
    }
}
