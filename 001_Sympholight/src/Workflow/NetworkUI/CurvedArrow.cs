namespace Sympholight.Workflow.NetworkUI
{
    /// <summary>
    /// A curved arrow of the workflow editor: the dash converter
    /// (<c>Common/Converters/BooleanToStrokeDashArrayConverter</c>) draws its stroke dashed or solid.
    /// </summary>
    public class CurvedArrow
    {
    }
}
