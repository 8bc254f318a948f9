namespace Torverex.Content.Model
{
    /// <summary>
    /// A channel of an RGBWA colour. The members are the renderer's (not rebuilt here).
    /// </summary>
    public enum RgbwaChannel
    {
    }
}
