namespace SympholightCore.Workflow.Model
{
    /// <summary>
    /// Whether a port carries values or events.
    /// </summary>
    public enum PortClass
    {
        DataPort,
        EventPort
    }
}
