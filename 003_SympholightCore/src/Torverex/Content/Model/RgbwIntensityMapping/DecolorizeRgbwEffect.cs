using Torverex.Content.Model;

namespace Torverex.Content.Model.RgbwIntensityMapping
{
    /// <summary>
    /// An effect turning RGBW output into intensity.
    /// </summary>
    public static class DecolorizeRgbwEffect
    {
        public static readonly ContentClass Class = new ContentClass("DecolorizeRGBWAEffect", "DecolorizeRGBWAEffect", "An effect turning RGBW output into intensity.", RenderEffect.Class, null, null);

        public static readonly ContentClass Class1D = new ContentClass("DecolorizeRGBW1DEffect", "DecolorizeRGBW1DEffect", "An effect turning RGBW output into intensity.", Class, new ContentObjectPropertyDescriptor[]
            {
                new ObjectRefPropertyDescriptor("Effect", "Effect", ContentObjectPropertyAccess.InspectableForReadingAndWriting, BaseContentClass.Class, null)
            }, null);

        public static readonly ContentObjectType Type1D = new ContentObjectType("DecolorizeRGBW1DEffect", "DecolorizeRGBW1DEffect", Class1D);

        public static readonly ContentClass Class2D = new ContentClass("DecolorizeRGBW2DEffect", "DecolorizeRGBW2DEffect", "An effect turning RGBW output into intensity.", Class, new ContentObjectPropertyDescriptor[]
            {
                new ObjectRefPropertyDescriptor("Effect", "Effect", ContentObjectPropertyAccess.InspectableForReadingAndWriting, BaseContentClass.Class, null)
            }, null);

        public static readonly ContentObjectType Type2D = new ContentObjectType("DecolorizeRGBW2DEffect", "DecolorizeRGBW2DEffect", Class2D);

        public static readonly ContentClass Class3D = new ContentClass("DecolorizeRGBW3DEffect", "DecolorizeRGBW3DEffect", "An effect turning RGBW output into intensity.", Class, new ContentObjectPropertyDescriptor[]
            {
                new ObjectRefPropertyDescriptor("Effect", "Effect", ContentObjectPropertyAccess.InspectableForReadingAndWriting, BaseContentClass.Class, null)
            }, null);

        public static readonly ContentObjectType Type3D = new ContentObjectType("DecolorizeRGBW3DEffect", "DecolorizeRGBW3DEffect", Class3D);
    }
}
