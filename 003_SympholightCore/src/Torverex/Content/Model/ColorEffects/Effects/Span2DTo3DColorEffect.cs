using Torverex.Content.Model;

namespace Torverex.Content.Model.ColorEffects.Effects
{
    /// <summary>
    /// A 2D colour effect spread through space.
    /// </summary>
    public static class Span2DTo3DColorEffect
    {
        public static readonly ContentClass Class = new ContentClass("Expand2Dto3DColorEffect", "Expand2Dto3DColorEffect", "A 2D colour effect spread through space.", PositionMappedEffects.Span2DTo3DEffect.Class, new ContentObjectPropertyDescriptor[]
            {
                new ObjectRefPropertyDescriptor("_2DEffect", "_2DEffect", ContentObjectPropertyAccess.InspectableForReadingAndWriting, BaseContentClass.Class, null),
                new ContentObjectPropertyDescriptor<PositionMappedEffects.RatioUsages, PositionMappedEffects.RatioUsages>("Ratio", "Ratio", ContentObjectPropertyAccess.InspectableForReadingAndWriting, new ValueTypePropertyType<PositionMappedEffects.RatioUsages>("PositionMappedEffectsRatioUsages"), default(PositionMappedEffects.RatioUsages), null)
            }, null);

        public static readonly ContentObjectType Type = new ContentObjectType("Expand2Dto3DColorEffect", "Expand2Dto3DColorEffect", Class);
    }
}
