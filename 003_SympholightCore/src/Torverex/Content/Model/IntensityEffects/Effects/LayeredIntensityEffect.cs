using Torverex.Content.Model;

namespace Torverex.Content.Model.IntensityEffects.Effects
{
    /// <summary>
    /// An intensity effect made of layers.
    /// </summary>
    public static class LayeredIntensityEffect
    {
        public static readonly ContentClass Class = new ContentClass("LayeredIntensityEffect", "LayeredIntensityEffect", "An intensity effect made of layers.", LayeredEffect.Class, null, null);

        public static readonly ContentClass Class1D = new ContentClass("Layered1DIntensityEffect", "Layered1DIntensityEffect", "An intensity effect made of layers.", Class, new ContentObjectPropertyDescriptor[]
            {
                new ObjectRefCollectionPropertyDescriptor("Layers", "Layers", ContentObjectPropertyAccess.InspectableForReadingAndWriting, BaseContentClass.Class, null),
                new ObjectRefPropertyDescriptor("BackgroundEffect", "BackgroundEffect", ContentObjectPropertyAccess.InspectableForReadingAndWriting, BaseContentClass.Class, null),
                new BoolPropertyDescriptor("IsBackgroundEnabled", "IsBackgroundEnabled", ContentObjectPropertyAccess.InspectableForReadingAndWriting, false, null)
            }, null);

        public static readonly ContentObjectType Type1D = new ContentObjectType("Layered1DIntensityEffect", "Layered1DIntensityEffect", Class1D);

        public static readonly ContentClass Class2D = new ContentClass("Layered2DIntensityEffect", "Layered2DIntensityEffect", "An intensity effect made of layers.", Class, new ContentObjectPropertyDescriptor[]
            {
                new ObjectRefCollectionPropertyDescriptor("Layers", "Layers", ContentObjectPropertyAccess.InspectableForReadingAndWriting, BaseContentClass.Class, null),
                new ObjectRefPropertyDescriptor("BackgroundEffect", "BackgroundEffect", ContentObjectPropertyAccess.InspectableForReadingAndWriting, BaseContentClass.Class, null),
                new BoolPropertyDescriptor("IsBackgroundEnabled", "IsBackgroundEnabled", ContentObjectPropertyAccess.InspectableForReadingAndWriting, false, null)
            }, null);

        public static readonly ContentObjectType Type2D = new ContentObjectType("Layered2DIntensityEffect", "Layered2DIntensityEffect", Class2D);

        public static readonly ContentClass Class3D = new ContentClass("Layered3DIntensityEffect", "Layered3DIntensityEffect", "An intensity effect made of layers.", Class, new ContentObjectPropertyDescriptor[]
            {
                new ObjectRefCollectionPropertyDescriptor("Layers", "Layers", ContentObjectPropertyAccess.InspectableForReadingAndWriting, BaseContentClass.Class, null),
                new ObjectRefPropertyDescriptor("BackgroundEffect", "BackgroundEffect", ContentObjectPropertyAccess.InspectableForReadingAndWriting, BaseContentClass.Class, null),
                new BoolPropertyDescriptor("IsBackgroundEnabled", "IsBackgroundEnabled", ContentObjectPropertyAccess.InspectableForReadingAndWriting, false, null)
            }, null);

        public static readonly ContentObjectType Type3D = new ContentObjectType("Layered3DIntensityEffect", "Layered3DIntensityEffect", Class3D);
    }
}
