namespace Torverex.Content.Model.PositionMappedEffects
{
    /// <summary>
    /// How a position-mapped effect uses the aspect ratio of its target. The members are the
    /// renderer's (not rebuilt here).
    /// </summary>
    public enum RatioUsages
    {
    }
}
