namespace Sympholight.Workflow.ViewModel
{
    /// <summary>
    /// Kind of data a connector carries, read by the editor's templates. Ports report NONE (event
    /// ports), SIMPLE, ENUM or ARRAY; block properties report Any, Number, String or Boolean.
    /// </summary>
    public enum PortDataType
    {
        NONE,
        SIMPLE,
        ENUM,
        ARRAY,
        Any,
        Number,
        String,
        Boolean
    }
}
