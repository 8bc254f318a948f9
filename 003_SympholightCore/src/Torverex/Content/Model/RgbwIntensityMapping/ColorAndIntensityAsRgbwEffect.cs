using Torverex.Content.Model;

namespace Torverex.Content.Model.RgbwIntensityMapping
{
    /// <summary>
    /// An effect making RGBW output from a colour and an intensity effect.
    /// </summary>
    public static class ColorAndIntensityAsRgbwEffect
    {
        public static readonly ContentClass Class = new ContentClass("ColorAndIntensityAsRgbwEffect", "ColorAndIntensityAsRgbwEffect", "An effect making RGBW output from a colour and an intensity effect.", RenderEffect.Class, null, null);

        public static readonly ContentClass Class1D = new ContentClass("ColorAndIntensityAsRgbw1DEffect", "ColorAndIntensityAsRgbw1DEffect", "An effect making RGBW output from a colour and an intensity effect.", Class, new ContentObjectPropertyDescriptor[]
            {
                new ObjectRefPropertyDescriptor("IntensityEffect", "IntensityEffect", ContentObjectPropertyAccess.InspectableForReadingAndWriting, BaseContentClass.Class, null),
                new ObjectRefPropertyDescriptor("ColorEffect", "ColorEffect", ContentObjectPropertyAccess.InspectableForReadingAndWriting, BaseContentClass.Class, null)
            }, null);

        public static readonly ContentObjectType Type1D = new ContentObjectType("ColorAndIntensityAsRgbw1DEffect", "ColorAndIntensityAsRgbw1DEffect", Class1D);

        public static readonly ContentClass Class2D = new ContentClass("ColorAndIntensityAsRgbw2DEffect", "ColorAndIntensityAsRgbw2DEffect", "An effect making RGBW output from a colour and an intensity effect.", Class, new ContentObjectPropertyDescriptor[]
            {
                new ObjectRefPropertyDescriptor("IntensityEffect", "IntensityEffect", ContentObjectPropertyAccess.InspectableForReadingAndWriting, BaseContentClass.Class, null),
                new ObjectRefPropertyDescriptor("ColorEffect", "ColorEffect", ContentObjectPropertyAccess.InspectableForReadingAndWriting, BaseContentClass.Class, null)
            }, null);

        public static readonly ContentObjectType Type2D = new ContentObjectType("ColorAndIntensityAsRgbw2DEffect", "ColorAndIntensityAsRgbw2DEffect", Class2D);

        public static readonly ContentClass Class3D = new ContentClass("ColorAndIntensityAsRgbw3DEffect", "ColorAndIntensityAsRgbw3DEffect", "An effect making RGBW output from a colour and an intensity effect.", Class, new ContentObjectPropertyDescriptor[]
            {
                new ObjectRefPropertyDescriptor("IntensityEffect", "IntensityEffect", ContentObjectPropertyAccess.InspectableForReadingAndWriting, BaseContentClass.Class, null),
                new ObjectRefPropertyDescriptor("ColorEffect", "ColorEffect", ContentObjectPropertyAccess.InspectableForReadingAndWriting, BaseContentClass.Class, null)
            }, null);

        public static readonly ContentObjectType Type3D = new ContentObjectType("ColorAndIntensityAsRgbw3DEffect", "ColorAndIntensityAsRgbw3DEffect", Class3D);
    }
}
