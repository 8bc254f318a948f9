using Torverex.Content.Model;

namespace Torverex.Content.Model.ColorEffects.Effects
{
    /// <summary>
    /// An effect taking one RGBA channel of a colour effect.
    /// </summary>
    public static class RgbaChannelEffect
    {
        public static readonly ContentClass Class = new ContentClass("RGBAChannelEffect", "RGBAChannelEffect", "An effect taking one RGBA channel of a colour effect.", TransformEffect.Class, null, null);

        public static readonly ContentClass Class1D = new ContentClass("RGBAChannel1DEffect", "RGBAChannel1DEffect", "An effect taking one RGBA channel of a colour effect.", Class, new ContentObjectPropertyDescriptor[]
            {
                new EnumPropertyDescriptor<Torverex.Content.Model.RgbaChannel>("Channel", "Channel", ContentObjectPropertyAccess.InspectableForReadingAndWriting, new EnumPropertyType<Torverex.Content.Model.RgbaChannel>("RgbaChannel"), default(Torverex.Content.Model.RgbaChannel), null),
                new ObjectRefPropertyDescriptor("Effect", "Effect", ContentObjectPropertyAccess.InspectableForReadingAndWriting, BaseContentClass.Class, null)
            }, null);

        public static readonly ContentObjectType Type1D = new ContentObjectType("RGBAChannel1DEffect", "RGBAChannel1DEffect", Class1D);

        public static readonly ContentClass Class2D = new ContentClass("RGBAChannel2DEffect", "RGBAChannel2DEffect", "An effect taking one RGBA channel of a colour effect.", Class, new ContentObjectPropertyDescriptor[]
            {
                new EnumPropertyDescriptor<Torverex.Content.Model.RgbaChannel>("Channel", "Channel", ContentObjectPropertyAccess.InspectableForReadingAndWriting, new EnumPropertyType<Torverex.Content.Model.RgbaChannel>("RgbaChannel"), default(Torverex.Content.Model.RgbaChannel), null),
                new ObjectRefPropertyDescriptor("Effect", "Effect", ContentObjectPropertyAccess.InspectableForReadingAndWriting, BaseContentClass.Class, null)
            }, null);

        public static readonly ContentObjectType Type2D = new ContentObjectType("RGBAChannel2DEffect", "RGBAChannel2DEffect", Class2D);

        public static readonly ContentClass Class3D = new ContentClass("RGBAChannel3DEffect", "RGBAChannel3DEffect", "An effect taking one RGBA channel of a colour effect.", Class, new ContentObjectPropertyDescriptor[]
            {
                new EnumPropertyDescriptor<Torverex.Content.Model.RgbaChannel>("Channel", "Channel", ContentObjectPropertyAccess.InspectableForReadingAndWriting, new EnumPropertyType<Torverex.Content.Model.RgbaChannel>("RgbaChannel"), default(Torverex.Content.Model.RgbaChannel), null),
                new ObjectRefPropertyDescriptor("Effect", "Effect", ContentObjectPropertyAccess.InspectableForReadingAndWriting, BaseContentClass.Class, null)
            }, null);

        public static readonly ContentObjectType Type3D = new ContentObjectType("RGBAChannel3DEffect", "RGBAChannel3DEffect", Class3D);
    }
}
