namespace Torverex.Content.Model.IntensityEffects.Effects
{
    /// <summary>
    /// How a running text is rendered. The members are the renderer's (not rebuilt here).
    /// </summary>
    public enum RunningTextRenderModes
    {
    }
}
