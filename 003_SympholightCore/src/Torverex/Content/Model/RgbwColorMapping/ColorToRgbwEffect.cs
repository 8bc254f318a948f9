using Torverex.Content.Model;

namespace Torverex.Content.Model.RgbwColorMapping
{
    /// <summary>
    /// An effect turning colour output into RGBW.
    /// </summary>
    public static class ColorToRgbwEffect
    {
        public const string PropertyNameEffect = "ColorEffect";

        public static readonly ObjectRefPropertyDescriptor PropertyColorEffect = new ObjectRefPropertyDescriptor(PropertyNameEffect, "ColorEffect", ContentObjectPropertyAccess.InspectableForReadingAndWriting, BaseContentClass.Class, null);

        public static readonly EnumPropertyDescriptor<Torverex.Content.Model.RgbwColorMapping.WhiteChannelMapping> PropertyWhiteChannelMapping = new EnumPropertyDescriptor<Torverex.Content.Model.RgbwColorMapping.WhiteChannelMapping>("WhiteChannel", "WhiteChannel", ContentObjectPropertyAccess.InspectableForReadingAndWriting, new EnumPropertyType<Torverex.Content.Model.RgbwColorMapping.WhiteChannelMapping>("WhiteChannelMapping"), default(Torverex.Content.Model.RgbwColorMapping.WhiteChannelMapping), null);

        public static readonly StringPropertyDescriptor PropertyFormula = new StringPropertyDescriptor("WhiteFormula", "WhiteFormula", ContentObjectPropertyAccess.InspectableForReadingAndWriting, null, null);

        public static readonly FloatPropertyDescriptor PropertyOffset = new FloatPropertyDescriptor("WhiteOffset", "WhiteOffset", ContentObjectPropertyAccess.InspectableForReadingAndWriting, 0f, null);

        public static readonly ContentClass Class = new ContentClass("ColorToRgbwEffect", "ColorToRgbwEffect", "An effect turning colour output into RGBW.", RenderEffect.Class, null, null);

        public static readonly ContentClass Class1D = new ContentClass("ColorToRgbw1DEffect", "ColorToRgbw1DEffect", "An effect turning colour output into RGBW.", Class, new ContentObjectPropertyDescriptor[]
            {
                PropertyColorEffect,
                PropertyWhiteChannelMapping,
                PropertyFormula,
                PropertyOffset
            }, null);

        public static readonly ContentObjectType Type1D = new ContentObjectType("ColorToRgbw1DEffect", "ColorToRgbw1DEffect", Class1D);

        public static readonly ContentClass Class2D = new ContentClass("ColorToRgbw2DEffect", "ColorToRgbw2DEffect", "An effect turning colour output into RGBW.", Class, new ContentObjectPropertyDescriptor[]
            {
                PropertyColorEffect,
                PropertyWhiteChannelMapping,
                PropertyFormula,
                PropertyOffset
            }, null);

        public static readonly ContentObjectType Type2D = new ContentObjectType("ColorToRgbw2DEffect", "ColorToRgbw2DEffect", Class2D);

        public static readonly ContentClass Class3D = new ContentClass("ColorToRgbw3DEffect", "ColorToRgbw3DEffect", "An effect turning colour output into RGBW.", Class, new ContentObjectPropertyDescriptor[]
            {
                PropertyColorEffect,
                PropertyWhiteChannelMapping,
                PropertyFormula,
                PropertyOffset
            }, null);

        public static readonly ContentObjectType Type3D = new ContentObjectType("ColorToRgbw3DEffect", "ColorToRgbw3DEffect", Class3D);
    }
}
