using Torverex.Content.Model;

namespace Torverex.Content.Model.IntensityEffects.Effects
{
    /// <summary>
    /// A 1D intensity effect spread over a plane.
    /// </summary>
    public static class Span1DTo2DIntensityEffect
    {
        public static readonly ContentClass Class = new ContentClass("Expand1Dto2DIntensityEffect", "Expand1Dto2DIntensityEffect", "A 1D intensity effect spread over a plane.", PositionMappedEffects.Span1DTo2DEffect.Class, new ContentObjectPropertyDescriptor[]
            {
                new ObjectRefPropertyDescriptor("_1DEffect", "_1DEffect", ContentObjectPropertyAccess.InspectableForReadingAndWriting, BaseContentClass.Class, null),
                new EnumPropertyDescriptor<Torverex.Content.Model.PositionMappedEffects.RatioUsages>("Ratio", "Ratio", ContentObjectPropertyAccess.InspectableForReadingAndWriting, new EnumPropertyType<Torverex.Content.Model.PositionMappedEffects.RatioUsages>("RatioUsages"), default(Torverex.Content.Model.PositionMappedEffects.RatioUsages), null)
            }, null);

        public static readonly ContentObjectType Type = new ContentObjectType("Expand1Dto2DIntensityEffect", "Expand1Dto2DIntensityEffect", Class);
    }
}
