namespace Torverex.Base.Data.Arrangement
{
    /// <summary>
    /// Stretch of the font of a layout label.
    /// </summary>
    public enum FontStretch
    {
        Normal
    }
}
