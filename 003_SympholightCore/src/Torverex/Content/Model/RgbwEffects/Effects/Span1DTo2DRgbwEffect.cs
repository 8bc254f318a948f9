using Torverex.Content.Model;

namespace Torverex.Content.Model.RgbwEffects.Effects
{
    /// <summary>
    /// A 1D RGBW effect spread over a plane.
    /// </summary>
    public static class Span1DTo2DRgbwEffect
    {
        public static readonly ContentClass Class = new ContentClass("Expand1Dto2DRGBWEffect", "Expand1Dto2DRGBWEffect", "A 1D RGBW effect spread over a plane.", RenderEffect.Class, new ContentObjectPropertyDescriptor[]
            {
                new ObjectRefPropertyDescriptor("_1DEffect", "_1DEffect", ContentObjectPropertyAccess.InspectableForReadingAndWriting, BaseContentClass.Class, null),
                new ContentObjectPropertyDescriptor<PositionMappedEffects.RatioUsages, PositionMappedEffects.RatioUsages>("Ratio", "Ratio", ContentObjectPropertyAccess.InspectableForReadingAndWriting, new ValueTypePropertyType<PositionMappedEffects.RatioUsages>("PositionMappedEffectsRatioUsages"), default(PositionMappedEffects.RatioUsages), null)
            }, null);

        public static readonly ContentObjectType Type = new ContentObjectType("Expand1Dto2DRGBWEffect", "Expand1Dto2DRGBWEffect", Class);
    }
}
