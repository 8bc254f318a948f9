using Torverex.Content.Model;

namespace Torverex.Content.Model.IntensityEffects.Effects
{
    /// <summary>
    /// A tangential intensity effect.
    /// </summary>
    public static class TangentialIntensityEffect
    {
        public static readonly ContentClass Class = new ContentClass("TangentialIntensityEffect", "TangentialIntensityEffect", "A tangential intensity effect.", RenderEffect.Class, new ContentObjectPropertyDescriptor[]
            {
                new ObjectRefPropertyDescriptor("TangentialEffect", "TangentialEffect", ContentObjectPropertyAccess.InspectableForReadingAndWriting, BaseContentClass.Class, null),
                new DoublePropertyDescriptor("Cycles", "Cycles", ContentObjectPropertyAccess.InspectableForReadingAndWriting, 0.0, null),
                new BoolPropertyDescriptor("FillExterior", "FillExterior", ContentObjectPropertyAccess.InspectableForReadingAndWriting, false, null),
                new EnumPropertyDescriptor<Torverex.Content.Model.PositionMappedEffects.RatioUsages>("Ratio", "Ratio", ContentObjectPropertyAccess.InspectableForReadingAndWriting, new EnumPropertyType<Torverex.Content.Model.PositionMappedEffects.RatioUsages>("RatioUsages"), default(Torverex.Content.Model.PositionMappedEffects.RatioUsages), null)
            }, null);

        public static readonly ContentObjectType Type = new ContentObjectType("TangentialIntensityEffect", "TangentialIntensityEffect", Class);
    }
}
