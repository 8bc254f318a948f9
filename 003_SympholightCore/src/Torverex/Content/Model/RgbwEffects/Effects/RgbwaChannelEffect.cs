using Torverex.Content.Model;

namespace Torverex.Content.Model.RgbwEffects.Effects
{
    /// <summary>
    /// An effect taking one RGBWA channel of an RGBW effect.
    /// </summary>
    public static class RgbwaChannelEffect
    {
        public static readonly ContentClass Class = new ContentClass("RGBWAChannelEffect", "RGBWAChannelEffect", "An effect taking one RGBWA channel of an RGBW effect.", TransformEffect.Class, null, null);

        public static readonly ContentClass Class1D = new ContentClass("RGBWAChannel1DEffect", "RGBWAChannel1DEffect", "An effect taking one RGBWA channel of an RGBW effect.", Class, new ContentObjectPropertyDescriptor[]
            {
                new EnumPropertyDescriptor<Torverex.Content.Model.RgbwaChannel>("Channel", "Channel", ContentObjectPropertyAccess.InspectableForReadingAndWriting, new EnumPropertyType<Torverex.Content.Model.RgbwaChannel>("RgbwaChannel"), default(Torverex.Content.Model.RgbwaChannel), null),
                new ObjectRefPropertyDescriptor("Effect", "Effect", ContentObjectPropertyAccess.InspectableForReadingAndWriting, BaseContentClass.Class, null)
            }, null);

        public static readonly ContentObjectType Type1D = new ContentObjectType("RGBWAChannel1DEffect", "RGBWAChannel1DEffect", Class1D);

        public static readonly ContentClass Class2D = new ContentClass("RGBWAChannel2DEffect", "RGBWAChannel2DEffect", "An effect taking one RGBWA channel of an RGBW effect.", Class, new ContentObjectPropertyDescriptor[]
            {
                new EnumPropertyDescriptor<Torverex.Content.Model.RgbwaChannel>("Channel", "Channel", ContentObjectPropertyAccess.InspectableForReadingAndWriting, new EnumPropertyType<Torverex.Content.Model.RgbwaChannel>("RgbwaChannel"), default(Torverex.Content.Model.RgbwaChannel), null),
                new ObjectRefPropertyDescriptor("Effect", "Effect", ContentObjectPropertyAccess.InspectableForReadingAndWriting, BaseContentClass.Class, null)
            }, null);

        public static readonly ContentObjectType Type2D = new ContentObjectType("RGBWAChannel2DEffect", "RGBWAChannel2DEffect", Class2D);

        public static readonly ContentClass Class3D = new ContentClass("RGBWAChannel3DEffect", "RGBWAChannel3DEffect", "An effect taking one RGBWA channel of an RGBW effect.", Class, new ContentObjectPropertyDescriptor[]
            {
                new EnumPropertyDescriptor<Torverex.Content.Model.RgbwaChannel>("Channel", "Channel", ContentObjectPropertyAccess.InspectableForReadingAndWriting, new EnumPropertyType<Torverex.Content.Model.RgbwaChannel>("RgbwaChannel"), default(Torverex.Content.Model.RgbwaChannel), null),
                new ObjectRefPropertyDescriptor("Effect", "Effect", ContentObjectPropertyAccess.InspectableForReadingAndWriting, BaseContentClass.Class, null)
            }, null);

        public static readonly ContentObjectType Type3D = new ContentObjectType("RGBWAChannel3DEffect", "RGBWAChannel3DEffect", Class3D);
    }
}
