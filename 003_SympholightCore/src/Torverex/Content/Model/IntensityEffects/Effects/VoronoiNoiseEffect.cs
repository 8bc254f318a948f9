using Torverex.Content.Model;

namespace Torverex.Content.Model.IntensityEffects.Effects
{
    /// <summary>
    /// An intensity effect of Voronoi noise.
    /// </summary>
    public static class VoronoiNoiseEffect
    {
        public static readonly ContentClass Class = new ContentClass("VoronoiNoiseEffect", "VoronoiNoiseEffect", "An intensity effect of Voronoi noise.", RenderEffect.Class, new ContentObjectPropertyDescriptor[]
            {
                new EnumPropertyDescriptor<Torverex.Content.Model.IntensityEffects.Effects.VoronoiDistanceMetric>("DistanceFunction", "DistanceFunction", ContentObjectPropertyAccess.InspectableForReadingAndWriting, new EnumPropertyType<Torverex.Content.Model.IntensityEffects.Effects.VoronoiDistanceMetric>("VoronoiDistanceMetric"), default(Torverex.Content.Model.IntensityEffects.Effects.VoronoiDistanceMetric), null),
                new EnumPropertyDescriptor<Torverex.Content.Model.IntensityEffects.Effects.VoronoiNoiseKind>("Kind", "Kind", ContentObjectPropertyAccess.InspectableForReadingAndWriting, new EnumPropertyType<Torverex.Content.Model.IntensityEffects.Effects.VoronoiNoiseKind>("VoronoiNoiseKind"), default(Torverex.Content.Model.IntensityEffects.Effects.VoronoiNoiseKind), null),
                new BoolPropertyDescriptor("Balanced", "Balanced", ContentObjectPropertyAccess.InspectableForReadingAndWriting, false, null)
            }, null);

        public static readonly ContentObjectType Type = new ContentObjectType("VoronoiNoiseEffect", "VoronoiNoiseEffect", Class);
    }
}
