namespace Torverex.Base.Data.Arrangement
{
    /// <summary>
    /// Weight of the font of a layout label.
    /// </summary>
    public enum FontWeight
    {
        Normal,
        Bold
    }
}
