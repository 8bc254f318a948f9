using Torverex.Content.Model;

namespace Torverex.Content.Model.IntensityEffects.Effects
{
    /// <summary>
    /// A rectangle intensity effect.
    /// </summary>
    public static class RectangleIntensityEffect
    {
        public static readonly ContentClass Class = new ContentClass("RectangularIntensityEffect", "RectangularIntensityEffect", "A rectangle intensity effect.", RenderEffect.Class, new ContentObjectPropertyDescriptor[]
            {
                new ObjectRefPropertyDescriptor("MappedEffect", "MappedEffect", ContentObjectPropertyAccess.InspectableForReadingAndWriting, BaseContentClass.Class, null),
                new DoublePropertyDescriptor("Rotation", "Rotation", ContentObjectPropertyAccess.InspectableForReadingAndWriting, 0.0, null),
                new BoolPropertyDescriptor("FillExterior", "FillExterior", ContentObjectPropertyAccess.InspectableForReadingAndWriting, false, null),
                new ContentObjectPropertyDescriptor<PositionMappedEffects.RatioUsages, PositionMappedEffects.RatioUsages>("Ratio", "Ratio", ContentObjectPropertyAccess.InspectableForReadingAndWriting, new ValueTypePropertyType<PositionMappedEffects.RatioUsages>("PositionMappedEffectsRatioUsages"), default(PositionMappedEffects.RatioUsages), null)
            }, null);

        public static readonly ContentObjectType Type = new ContentObjectType("RectangularIntensityEffect", "RectangularIntensityEffect", Class);
    }
}
