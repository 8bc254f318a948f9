using Torverex.Content.Model;

namespace Torverex.Content.Model.ColorEffects.Effects
{
    /// <summary>
    /// A colour effect made of layers.
    /// </summary>
    public static class LayeredColorEffect
    {
        public static readonly ContentClass Class = new ContentClass("LayeredColorEffect", "LayeredColorEffect", "A colour effect made of layers.", LayeredEffect.Class, null, null);

        public static readonly ContentClass Class1D = new ContentClass("Layered1DColorEffect", "Layered1DColorEffect", "A colour effect made of layers.", Class, new ContentObjectPropertyDescriptor[]
            {
                new ObjectRefCollectionPropertyDescriptor("Layers", "Layers", ContentObjectPropertyAccess.InspectableForReadingAndWriting, BaseContentClass.Class, null),
                new ObjectRefPropertyDescriptor("BackgroundEffect", "BackgroundEffect", ContentObjectPropertyAccess.InspectableForReadingAndWriting, BaseContentClass.Class, null),
                new BoolPropertyDescriptor("IsBackgroundEnabled", "IsBackgroundEnabled", ContentObjectPropertyAccess.InspectableForReadingAndWriting, false, null)
            }, null);

        public static readonly ContentObjectType Type1D = new ContentObjectType("Layered1DColorEffect", "Layered1DColorEffect", Class1D);

        public static readonly ContentClass Class2D = new ContentClass("Layered2DColorEffect", "Layered2DColorEffect", "A colour effect made of layers.", Class, new ContentObjectPropertyDescriptor[]
            {
                new ObjectRefCollectionPropertyDescriptor("Layers", "Layers", ContentObjectPropertyAccess.InspectableForReadingAndWriting, BaseContentClass.Class, null),
                new ObjectRefPropertyDescriptor("BackgroundEffect", "BackgroundEffect", ContentObjectPropertyAccess.InspectableForReadingAndWriting, BaseContentClass.Class, null),
                new BoolPropertyDescriptor("IsBackgroundEnabled", "IsBackgroundEnabled", ContentObjectPropertyAccess.InspectableForReadingAndWriting, false, null)
            }, null);

        public static readonly ContentObjectType Type2D = new ContentObjectType("Layered2DColorEffect", "Layered2DColorEffect", Class2D);

        public static readonly ContentClass Class3D = new ContentClass("Layered3DColorEffect", "Layered3DColorEffect", "A colour effect made of layers.", Class, new ContentObjectPropertyDescriptor[]
            {
                new ObjectRefCollectionPropertyDescriptor("Layers", "Layers", ContentObjectPropertyAccess.InspectableForReadingAndWriting, BaseContentClass.Class, null),
                new ObjectRefPropertyDescriptor("BackgroundEffect", "BackgroundEffect", ContentObjectPropertyAccess.InspectableForReadingAndWriting, BaseContentClass.Class, null),
                new BoolPropertyDescriptor("IsBackgroundEnabled", "IsBackgroundEnabled", ContentObjectPropertyAccess.InspectableForReadingAndWriting, false, null)
            }, null);

        public static readonly ContentObjectType Type3D = new ContentObjectType("Layered3DColorEffect", "Layered3DColorEffect", Class3D);
    }
}
