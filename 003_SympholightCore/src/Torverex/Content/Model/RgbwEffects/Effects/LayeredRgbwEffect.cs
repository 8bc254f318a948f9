using Torverex.Content.Model;

namespace Torverex.Content.Model.RgbwEffects.Effects
{
    /// <summary>
    /// An RGBW effect made of layers.
    /// </summary>
    public static class LayeredRgbwEffect
    {
        public static readonly ContentClass Class = new ContentClass("LayeredRgbwEffect", "LayeredRgbwEffect", "An RGBW effect made of layers.", LayeredEffect.Class, null, null);

        public static readonly ContentClass Class1D = new ContentClass("Layered1DRgbwEffect", "Layered1DRgbwEffect", "An RGBW effect made of layers.", Class, new ContentObjectPropertyDescriptor[]
            {
                new ObjectRefCollectionPropertyDescriptor("Layers", "Layers", ContentObjectPropertyAccess.InspectableForReadingAndWriting, BaseContentClass.Class, null),
                new ObjectRefPropertyDescriptor("BackgroundEffect", "BackgroundEffect", ContentObjectPropertyAccess.InspectableForReadingAndWriting, BaseContentClass.Class, null),
                new BoolPropertyDescriptor("IsBackgroundEnabled", "IsBackgroundEnabled", ContentObjectPropertyAccess.InspectableForReadingAndWriting, false, null)
            }, null);

        public static readonly ContentObjectType Type1D = new ContentObjectType("Layered1DRgbwEffect", "Layered1DRgbwEffect", Class1D);

        public static readonly ContentClass Class2D = new ContentClass("Layered2DRgbwEffect", "Layered2DRgbwEffect", "An RGBW effect made of layers.", Class, new ContentObjectPropertyDescriptor[]
            {
                new ObjectRefCollectionPropertyDescriptor("Layers", "Layers", ContentObjectPropertyAccess.InspectableForReadingAndWriting, BaseContentClass.Class, null),
                new ObjectRefPropertyDescriptor("BackgroundEffect", "BackgroundEffect", ContentObjectPropertyAccess.InspectableForReadingAndWriting, BaseContentClass.Class, null),
                new BoolPropertyDescriptor("IsBackgroundEnabled", "IsBackgroundEnabled", ContentObjectPropertyAccess.InspectableForReadingAndWriting, false, null)
            }, null);

        public static readonly ContentObjectType Type2D = new ContentObjectType("Layered2DRgbwEffect", "Layered2DRgbwEffect", Class2D);

        public static readonly ContentClass Class3D = new ContentClass("Layered3DRgbwEffect", "Layered3DRgbwEffect", "An RGBW effect made of layers.", Class, new ContentObjectPropertyDescriptor[]
            {
                new ObjectRefCollectionPropertyDescriptor("Layers", "Layers", ContentObjectPropertyAccess.InspectableForReadingAndWriting, BaseContentClass.Class, null),
                new ObjectRefPropertyDescriptor("BackgroundEffect", "BackgroundEffect", ContentObjectPropertyAccess.InspectableForReadingAndWriting, BaseContentClass.Class, null),
                new BoolPropertyDescriptor("IsBackgroundEnabled", "IsBackgroundEnabled", ContentObjectPropertyAccess.InspectableForReadingAndWriting, false, null)
            }, null);

        public static readonly ContentObjectType Type3D = new ContentObjectType("Layered3DRgbwEffect", "Layered3DRgbwEffect", Class3D);
    }
}
