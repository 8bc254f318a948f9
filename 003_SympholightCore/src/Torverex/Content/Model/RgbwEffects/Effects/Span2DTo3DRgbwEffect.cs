using Torverex.Content.Model;

namespace Torverex.Content.Model.RgbwEffects.Effects
{
    /// <summary>
    /// A 2D RGBW effect spread through space.
    /// </summary>
    public static class Span2DTo3DRgbwEffect
    {
        public static readonly ContentClass Class = new ContentClass("Expand2Dto3DRgbwEffect", "Expand2Dto3DRgbwEffect", "A 2D RGBW effect spread through space.", RenderEffect.Class, new ContentObjectPropertyDescriptor[]
            {
                new ObjectRefPropertyDescriptor("_2DEffect", "_2DEffect", ContentObjectPropertyAccess.InspectableForReadingAndWriting, BaseContentClass.Class, null),
                new EnumPropertyDescriptor<Torverex.Content.Model.PositionMappedEffects.RatioUsages>("Ratio", "Ratio", ContentObjectPropertyAccess.InspectableForReadingAndWriting, new EnumPropertyType<Torverex.Content.Model.PositionMappedEffects.RatioUsages>("RatioUsages"), default(Torverex.Content.Model.PositionMappedEffects.RatioUsages), null)
            }, null);

        public static readonly ContentObjectType Type = new ContentObjectType("Expand2Dto3DRgbwEffect", "Expand2Dto3DRgbwEffect", Class);
    }
}
