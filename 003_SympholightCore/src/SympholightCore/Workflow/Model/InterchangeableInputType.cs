namespace SympholightCore.Workflow.Model
{
    /// <summary>
    /// What an interchangeable input currently shows: a property or a port.
    /// </summary>
    public enum InterchangeableInputType
    {
        Property,
        Port
    }
}
