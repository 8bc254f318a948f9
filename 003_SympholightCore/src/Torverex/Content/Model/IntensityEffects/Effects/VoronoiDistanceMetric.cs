namespace Torverex.Content.Model.IntensityEffects.Effects
{
    /// <summary>
    /// The distance measure of a Voronoi noise effect. The members are the renderer's (not rebuilt here).
    /// </summary>
    public enum VoronoiDistanceMetric
    {
    }
}
