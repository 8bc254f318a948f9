namespace Torverex.Base.Data.Arrangement
{
    /// <summary>
    /// Horizontal alignment of the text of a layout label.
    /// </summary>
    public enum HorizontalAlignment
    {
        Left,
        Center,
        Right
    }
}
