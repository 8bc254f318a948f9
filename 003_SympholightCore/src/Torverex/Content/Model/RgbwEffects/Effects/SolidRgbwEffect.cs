using Torverex.Content.Model;

namespace Torverex.Content.Model.RgbwEffects.Effects
{
    /// <summary>
    /// An RGBW effect giving all channels one colour.
    /// </summary>
    public static class SolidRgbwEffect
    {
        public static readonly ContentClass Class = new ContentClass("SolidRgbwEffect", "SolidRgbwEffect", "An RGBW effect giving all channels one colour.", RenderEffect.Class, null, null);

        public static readonly ContentClass Class1D = new ContentClass("SolidRGBW1DEffect", "SolidRGBW1DEffect", "An RGBW effect giving all channels one colour.", Class, new ContentObjectPropertyDescriptor[]
            {
                new ContentObjectPropertyDescriptor<Torverex.Scripting.Compatibility.RgbwColor, Torverex.Scripting.Compatibility.RgbwColor>("Value", "Value", ContentObjectPropertyAccess.InspectableForReadingAndWriting, new ValueTypePropertyType<Torverex.Scripting.Compatibility.RgbwColor>("RgbwColor"), default(Torverex.Scripting.Compatibility.RgbwColor), null)
            }, null);

        public static readonly ContentObjectType Type1D = new ContentObjectType("SolidRGBW1DEffect", "SolidRGBW1DEffect", Class1D);

        public static readonly ContentClass Class2D = new ContentClass("SolidRGBW2DEffect", "SolidRGBW2DEffect", "An RGBW effect giving all channels one colour.", Class, new ContentObjectPropertyDescriptor[]
            {
                new ContentObjectPropertyDescriptor<Torverex.Scripting.Compatibility.RgbwColor, Torverex.Scripting.Compatibility.RgbwColor>("Value", "Value", ContentObjectPropertyAccess.InspectableForReadingAndWriting, new ValueTypePropertyType<Torverex.Scripting.Compatibility.RgbwColor>("RgbwColor"), default(Torverex.Scripting.Compatibility.RgbwColor), null)
            }, null);

        public static readonly ContentObjectType Type2D = new ContentObjectType("SolidRGBW2DEffect", "SolidRGBW2DEffect", Class2D);

        public static readonly ContentClass Class3D = new ContentClass("SolidRGBW3DEffect", "SolidRGBW3DEffect", "An RGBW effect giving all channels one colour.", Class, new ContentObjectPropertyDescriptor[]
            {
                new ContentObjectPropertyDescriptor<Torverex.Scripting.Compatibility.RgbwColor, Torverex.Scripting.Compatibility.RgbwColor>("Value", "Value", ContentObjectPropertyAccess.InspectableForReadingAndWriting, new ValueTypePropertyType<Torverex.Scripting.Compatibility.RgbwColor>("RgbwColor"), default(Torverex.Scripting.Compatibility.RgbwColor), null)
            }, null);

        public static readonly ContentObjectType Type3D = new ContentObjectType("SolidRGBW3DEffect", "SolidRGBW3DEffect", Class3D);
    }
}
