namespace Torverex.Content.Model.IntensityEffects.Effects
{
    /// <summary>
    /// The alignment of a running text. The members are the renderer's (not rebuilt here).
    /// </summary>
    public enum RunningTextAlignment
    {
    }
}
