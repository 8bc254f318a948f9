namespace Torverex.Content.Model
{
    /// <summary>
    /// A channel of an RGBA colour. The members are the renderer's (not rebuilt here).
    /// </summary>
    public enum RgbaChannel
    {
    }
}
