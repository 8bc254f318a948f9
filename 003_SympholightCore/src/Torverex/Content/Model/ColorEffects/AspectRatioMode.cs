namespace Torverex.Content.Model.ColorEffects
{
    /// <summary>
    /// How a bitmap or video effect keeps its aspect ratio. The members are the renderer's (not rebuilt here).
    /// </summary>
    public enum AspectRatioMode
    {
    }
}
