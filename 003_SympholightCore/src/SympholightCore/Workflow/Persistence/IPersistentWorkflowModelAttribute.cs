namespace SympholightCore.Workflow.Persistence
{
    /// <summary>
    /// Saved port attribute, a name/value pair.
    /// </summary>
    public interface IPersistentWorkflowModelAttribute
    {
        string Name { get; set; }
        string Value { get; set; }
    }
}
