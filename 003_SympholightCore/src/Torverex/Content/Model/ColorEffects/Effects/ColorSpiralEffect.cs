using Torverex.Content.Model;

namespace Torverex.Content.Model.ColorEffects.Effects
{
    /// <summary>
    /// A spiral colour effect.
    /// </summary>
    public static class ColorSpiralEffect
    {
        public static readonly ContentClass Class = new ContentClass("ColorSpiralEffect", "ColorSpiralEffect", "A spiral colour effect.", RenderEffect.Class, new ContentObjectPropertyDescriptor[]
            {
                new ObjectRefPropertyDescriptor("TangentialEffect", "TangentialEffect", ContentObjectPropertyAccess.InspectableForReadingAndWriting, BaseContentClass.Class, null),
                new DoublePropertyDescriptor("Cycles", "Cycles", ContentObjectPropertyAccess.InspectableForReadingAndWriting, 0.0, null),
                new DoublePropertyDescriptor("Radius", "Radius", ContentObjectPropertyAccess.InspectableForReadingAndWriting, 0.0, null),
                new EnumPropertyDescriptor<Torverex.Content.Model.PositionMappedEffects.RatioUsages>("Ratio", "Ratio", ContentObjectPropertyAccess.InspectableForReadingAndWriting, new EnumPropertyType<Torverex.Content.Model.PositionMappedEffects.RatioUsages>("RatioUsages"), default(Torverex.Content.Model.PositionMappedEffects.RatioUsages), null)
            }, null);

        public static readonly ContentObjectType Type = new ContentObjectType("ColorSpiralEffect", "ColorSpiralEffect", Class);
    }
}
