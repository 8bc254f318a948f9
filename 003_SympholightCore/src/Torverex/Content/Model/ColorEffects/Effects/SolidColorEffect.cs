using Torverex.Content.Model;

namespace Torverex.Content.Model.ColorEffects.Effects
{
    /// <summary>
    /// A colour effect giving all channels one colour.
    /// </summary>
    public static class SolidColorEffect
    {
        public static readonly ContentClass Class = new ContentClass("SolidColorEffect", "SolidColorEffect", "A colour effect giving all channels one colour.", RenderEffect.Class, null, null);

        public static readonly ContentClass Class1D = new ContentClass("SolidColor1DEffect", "SolidColor1DEffect", "A colour effect giving all channels one colour.", Class, new ContentObjectPropertyDescriptor[]
            {
                new ProPhotoColorPropertyDescriptor("Value", "Value", ContentObjectPropertyAccess.InspectableForReadingAndWriting, Torverex.Scripting.Compatibility.ProPhotoColors.Black, null)
            }, null);

        public static readonly ContentObjectType Type1D = new ContentObjectType("SolidColor1DEffect", "SolidColor1DEffect", Class1D);

        public static readonly ContentClass Class2D = new ContentClass("SolidColor2DEffect", "SolidColor2DEffect", "A colour effect giving all channels one colour.", Class, new ContentObjectPropertyDescriptor[]
            {
                new ProPhotoColorPropertyDescriptor("Value", "Value", ContentObjectPropertyAccess.InspectableForReadingAndWriting, Torverex.Scripting.Compatibility.ProPhotoColors.Black, null)
            }, null);

        public static readonly ContentObjectType Type2D = new ContentObjectType("SolidColor2DEffect", "SolidColor2DEffect", Class2D);

        public static readonly ContentClass Class3D = new ContentClass("SolidColor3DEffect", "SolidColor3DEffect", "A colour effect giving all channels one colour.", Class, new ContentObjectPropertyDescriptor[]
            {
                new ProPhotoColorPropertyDescriptor("Value", "Value", ContentObjectPropertyAccess.InspectableForReadingAndWriting, Torverex.Scripting.Compatibility.ProPhotoColors.Black, null)
            }, null);

        public static readonly ContentObjectType Type3D = new ContentObjectType("SolidColor3DEffect", "SolidColor3DEffect", Class3D);
    }
}
