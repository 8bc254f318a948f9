namespace Torverex.Base.Data.Arrangement
{
    /// <summary>
    /// Vertical alignment of the text of a layout label.
    /// </summary>
    public enum VerticalAlignment
    {
        Top,
        Center,
        Bottom
    }
}
