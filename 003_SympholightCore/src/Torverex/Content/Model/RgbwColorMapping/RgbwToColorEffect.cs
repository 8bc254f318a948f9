using Torverex.Content.Model;

namespace Torverex.Content.Model.RgbwColorMapping
{
    /// <summary>
    /// An effect turning RGBW output into colour output.
    /// </summary>
    public static class RgbwToColorEffect
    {
        public static readonly ContentClass Class = new ContentClass("RgbwToRgbEffect", "RgbwToRgbEffect", "An effect turning RGBW output into colour output.", RenderEffect.Class, null, null);

        public static readonly ContentClass Class1D = new ContentClass("RGBWtoRGB1DEffect", "RGBWtoRGB1DEffect", "An effect turning RGBW output into colour output.", Class, new ContentObjectPropertyDescriptor[]
            {
                new ObjectRefPropertyDescriptor("RgbwEffect", "RgbwEffect", ContentObjectPropertyAccess.InspectableForReadingAndWriting, BaseContentClass.Class, null)
            }, null);

        public static readonly ContentObjectType Type1D = new ContentObjectType("RGBWtoRGB1DEffect", "RGBWtoRGB1DEffect", Class1D);

        public static readonly ContentClass Class2D = new ContentClass("RGBWtoRGB2DEffect", "RGBWtoRGB2DEffect", "An effect turning RGBW output into colour output.", Class, new ContentObjectPropertyDescriptor[]
            {
                new ObjectRefPropertyDescriptor("RgbwEffect", "RgbwEffect", ContentObjectPropertyAccess.InspectableForReadingAndWriting, BaseContentClass.Class, null)
            }, null);

        public static readonly ContentObjectType Type2D = new ContentObjectType("RGBWtoRGB2DEffect", "RGBWtoRGB2DEffect", Class2D);

        public static readonly ContentClass Class3D = new ContentClass("RGBWtoRGB3DEffect", "RGBWtoRGB3DEffect", "An effect turning RGBW output into colour output.", Class, new ContentObjectPropertyDescriptor[]
            {
                new ObjectRefPropertyDescriptor("RgbwEffect", "RgbwEffect", ContentObjectPropertyAccess.InspectableForReadingAndWriting, BaseContentClass.Class, null)
            }, null);

        public static readonly ContentObjectType Type3D = new ContentObjectType("RGBWtoRGB3DEffect", "RGBWtoRGB3DEffect", Class3D);
    }
}
