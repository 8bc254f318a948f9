using Torverex.Content.Model;

namespace Torverex.Content.Model.ColorIntensityMapping
{
    /// <summary>
    /// An effect turning colour output into intensity.
    /// </summary>
    public static class DecolorizeEffect
    {
        public const string PropertyNameEffect = "ColorEffect";

        public static readonly ContentClass Class = new ContentClass("DecolorizeEffect", "DecolorizeEffect", "An effect turning colour output into intensity.", RenderEffect.Class, null, null);

        public static readonly ContentClass Class1D = new ContentClass("Decolorize1DEffect", "Decolorize1DEffect", "An effect turning colour output into intensity.", Class, new ContentObjectPropertyDescriptor[]
            {
                new ObjectRefPropertyDescriptor("ColorEffect", "ColorEffect", ContentObjectPropertyAccess.InspectableForReadingAndWriting, BaseContentClass.Class, null)
            }, null);

        public static readonly ContentObjectType Type1D = new ContentObjectType("Decolorize1DEffect", "Decolorize1DEffect", Class1D);

        public static readonly ContentClass Class2D = new ContentClass("Decolorize2DEffect", "Decolorize2DEffect", "An effect turning colour output into intensity.", Class, new ContentObjectPropertyDescriptor[]
            {
                new ObjectRefPropertyDescriptor("ColorEffect", "ColorEffect", ContentObjectPropertyAccess.InspectableForReadingAndWriting, BaseContentClass.Class, null)
            }, null);

        public static readonly ContentObjectType Type2D = new ContentObjectType("Decolorize2DEffect", "Decolorize2DEffect", Class2D);

        public static readonly ContentClass Class3D = new ContentClass("Decolorize3DEffect", "Decolorize3DEffect", "An effect turning colour output into intensity.", Class, new ContentObjectPropertyDescriptor[]
            {
                new ObjectRefPropertyDescriptor("ColorEffect", "ColorEffect", ContentObjectPropertyAccess.InspectableForReadingAndWriting, BaseContentClass.Class, null)
            }, null);

        public static readonly ContentObjectType Type3D = new ContentObjectType("Decolorize3DEffect", "Decolorize3DEffect", Class3D);
    }
}
