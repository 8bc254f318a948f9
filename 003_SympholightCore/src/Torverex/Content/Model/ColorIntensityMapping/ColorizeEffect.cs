using Torverex.Content.Model;

namespace Torverex.Content.Model.ColorIntensityMapping
{
    /// <summary>
    /// An effect colouring intensity output through a gradient.
    /// </summary>
    public static class ColorizeEffect
    {
        public const string PropertyNameEffect = "ColorizedEffect";

        public const string PropertyNameGradient = "Gradient";

        public static readonly ContentClass Class = new ContentClass("ColorizeEffect", "ColorizeEffect", "An effect colouring intensity output through a gradient.", RenderEffect.Class, null, null);

        public static readonly ContentClass Class1D = new ContentClass("Colorized1DEffect", "Colorized1DEffect", "An effect colouring intensity output through a gradient.", Class, new ContentObjectPropertyDescriptor[]
            {
                new ProPhotoGradientPropertyDescriptor("Gradient", "Gradient", ContentObjectPropertyAccess.InspectableForReadingAndWriting, Torverex.Scripting.Compatibility.ProPhotoGradient.GrayGradient, null),
                new ObjectRefPropertyDescriptor("ColorizedEffect", "ColorizedEffect", ContentObjectPropertyAccess.InspectableForReadingAndWriting, BaseContentClass.Class, null)
            }, null);

        public static readonly ContentObjectType Type1D = new ContentObjectType("Colorized1DEffect", "Colorized1DEffect", Class1D);

        public static readonly ContentClass Class2D = new ContentClass("Colorized2DEffect", "Colorized2DEffect", "An effect colouring intensity output through a gradient.", Class, new ContentObjectPropertyDescriptor[]
            {
                new ProPhotoGradientPropertyDescriptor("Gradient", "Gradient", ContentObjectPropertyAccess.InspectableForReadingAndWriting, Torverex.Scripting.Compatibility.ProPhotoGradient.GrayGradient, null),
                new ObjectRefPropertyDescriptor("ColorizedEffect", "ColorizedEffect", ContentObjectPropertyAccess.InspectableForReadingAndWriting, BaseContentClass.Class, null)
            }, null);

        public static readonly ContentObjectType Type2D = new ContentObjectType("Colorized2DEffect", "Colorized2DEffect", Class2D);

        public static readonly ContentClass Class3D = new ContentClass("Colorized3DEffect", "Colorized3DEffect", "An effect colouring intensity output through a gradient.", Class, new ContentObjectPropertyDescriptor[]
            {
                new ProPhotoGradientPropertyDescriptor("Gradient", "Gradient", ContentObjectPropertyAccess.InspectableForReadingAndWriting, Torverex.Scripting.Compatibility.ProPhotoGradient.GrayGradient, null),
                new ObjectRefPropertyDescriptor("ColorizedEffect", "ColorizedEffect", ContentObjectPropertyAccess.InspectableForReadingAndWriting, BaseContentClass.Class, null)
            }, null);

        public static readonly ContentObjectType Type3D = new ContentObjectType("Colorized3DEffect", "Colorized3DEffect", Class3D);
    }
}
