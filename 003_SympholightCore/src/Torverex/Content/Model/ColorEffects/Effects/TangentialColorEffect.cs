using Torverex.Content.Model;

namespace Torverex.Content.Model.ColorEffects.Effects
{
    /// <summary>
    /// A tangential colour effect.
    /// </summary>
    public static class TangentialColorEffect
    {
        public static readonly ContentClass Class = new ContentClass("TangentialColorEffect", "TangentialColorEffect", "A tangential colour effect.", RenderEffect.Class, new ContentObjectPropertyDescriptor[]
            {
                new ObjectRefPropertyDescriptor("TangentialEffect", "TangentialEffect", ContentObjectPropertyAccess.InspectableForReadingAndWriting, BaseContentClass.Class, null),
                new DoublePropertyDescriptor("Cycles", "Cycles", ContentObjectPropertyAccess.InspectableForReadingAndWriting, 0.0, null),
                new BoolPropertyDescriptor("FillExterior", "FillExterior", ContentObjectPropertyAccess.InspectableForReadingAndWriting, false, null),
                new EnumPropertyDescriptor<Torverex.Content.Model.PositionMappedEffects.RatioUsages>("Ratio", "Ratio", ContentObjectPropertyAccess.InspectableForReadingAndWriting, new EnumPropertyType<Torverex.Content.Model.PositionMappedEffects.RatioUsages>("RatioUsages"), default(Torverex.Content.Model.PositionMappedEffects.RatioUsages), null)
            }, null);

        public static readonly ContentObjectType Type = new ContentObjectType("TangentialColorEffect", "TangentialColorEffect", Class);
    }
}
