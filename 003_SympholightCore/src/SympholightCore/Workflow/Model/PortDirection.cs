namespace SympholightCore.Workflow.Model
{
    /// <summary>
    /// Whether a port takes values into its block or hands them out.
    /// </summary>
    public enum PortDirection
    {
        In = 1,
        Out = 2
    }
}
