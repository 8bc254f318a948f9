using Torverex.Content.Model;

namespace Torverex.Content.Model.IntensityEffects.Effects
{
    /// <summary>
    /// A 2D intensity effect spread through space.
    /// </summary>
    public static class Span2DTo3DIntensityEffect
    {
        public static readonly ContentClass Class = new ContentClass("Expand2Dto3DIntensityEffect", "Expand2Dto3DIntensityEffect", "A 2D intensity effect spread through space.", PositionMappedEffects.Span2DTo3DEffect.Class, new ContentObjectPropertyDescriptor[]
            {
                new ObjectRefPropertyDescriptor("_2DEffect", "_2DEffect", ContentObjectPropertyAccess.InspectableForReadingAndWriting, BaseContentClass.Class, null),
                new ContentObjectPropertyDescriptor<PositionMappedEffects.RatioUsages, PositionMappedEffects.RatioUsages>("Ratio", "Ratio", ContentObjectPropertyAccess.InspectableForReadingAndWriting, new ValueTypePropertyType<PositionMappedEffects.RatioUsages>("PositionMappedEffectsRatioUsages"), default(PositionMappedEffects.RatioUsages), null)
            }, null);

        public static readonly ContentObjectType Type = new ContentObjectType("Expand2Dto3DIntensityEffect", "Expand2Dto3DIntensityEffect", Class);
    }
}
