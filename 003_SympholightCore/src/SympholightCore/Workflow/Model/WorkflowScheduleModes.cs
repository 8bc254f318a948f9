namespace SympholightCore.Workflow.Model
{
    /// <summary>
    /// Which schedule instance a block runs in.
    /// </summary>
    public enum WorkflowScheduleModes
    {
        Unspecified,
        All,
        Dedicated
    }
}
