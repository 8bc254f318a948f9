using Torverex.Content.Model;

namespace Torverex.Content.Model.RgbwIntensityMapping
{
    /// <summary>
    /// An effect using an intensity effect as white channel.
    /// </summary>
    public static class IntensityAsWEffect
    {
        public static readonly ContentClass Class = new ContentClass("IntensityAsWEffect", "IntensityAsWEffect", "An effect using an intensity effect as white channel.", RenderEffect.Class, null, null);

        public static readonly ContentClass Class1D = new ContentClass("IntensityAsW1DEffect", "IntensityAsW1DEffect", "An effect using an intensity effect as white channel.", Class, new ContentObjectPropertyDescriptor[]
            {
                new ObjectRefPropertyDescriptor("Effect", "Effect", ContentObjectPropertyAccess.InspectableForReadingAndWriting, BaseContentClass.Class, null)
            }, null);

        public static readonly ContentObjectType Type1D = new ContentObjectType("IntensityAsW1DEffect", "IntensityAsW1DEffect", Class1D);

        public static readonly ContentClass Class2D = new ContentClass("IntensityAsW2DEffect", "IntensityAsW2DEffect", "An effect using an intensity effect as white channel.", Class, new ContentObjectPropertyDescriptor[]
            {
                new ObjectRefPropertyDescriptor("Effect", "Effect", ContentObjectPropertyAccess.InspectableForReadingAndWriting, BaseContentClass.Class, null)
            }, null);

        public static readonly ContentObjectType Type2D = new ContentObjectType("IntensityAsW2DEffect", "IntensityAsW2DEffect", Class2D);

        public static readonly ContentClass Class3D = new ContentClass("IntensityAsW3DEffect", "IntensityAsW3DEffect", "An effect using an intensity effect as white channel.", Class, new ContentObjectPropertyDescriptor[]
            {
                new ObjectRefPropertyDescriptor("Effect", "Effect", ContentObjectPropertyAccess.InspectableForReadingAndWriting, BaseContentClass.Class, null)
            }, null);

        public static readonly ContentObjectType Type3D = new ContentObjectType("IntensityAsW3DEffect", "IntensityAsW3DEffect", Class3D);
    }
}
