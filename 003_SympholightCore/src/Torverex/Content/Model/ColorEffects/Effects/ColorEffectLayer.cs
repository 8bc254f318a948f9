using Torverex.Content.Model;

namespace Torverex.Content.Model.ColorEffects.Effects
{
    /// <summary>
    /// A layer of a layered colour effect.
    /// </summary>
    public static class ColorEffectLayer
    {
        public static readonly ContentClass Class = new ContentClass("ColorEffectLayer", "ColorEffectLayer", "A layer of a layered colour effect.", EffectLayer.Class, null, null);

        public static readonly ContentClass Class1D = new ContentClass("ColorEffectLayer1D", "ColorEffectLayer1D", "A layer of a layered colour effect.", Class, new ContentObjectPropertyDescriptor[]
            {
                new ObjectRefPropertyDescriptor("Effect", "Effect", ContentObjectPropertyAccess.InspectableForReadingAndWriting, BaseContentClass.Class, null),
                new TimePropertyDescriptor("Start", "Start", ContentObjectPropertyAccess.InspectableForReadingAndWriting, 0L, null),
                new TimePropertyDescriptor("Length", "Length", ContentObjectPropertyAccess.InspectableForReadingAndWriting, 0L, null),
                new BoolPropertyDescriptor("IsEnabled", "IsEnabled", ContentObjectPropertyAccess.InspectableForReadingAndWriting, false, null)
            }, null);

        public static readonly ContentObjectType Type1D = new ContentObjectType("ColorEffectLayer1D", "ColorEffectLayer1D", Class1D);

        public static readonly ContentClass Class2D = new ContentClass("ColorEffectLayer2D", "ColorEffectLayer2D", "A layer of a layered colour effect.", Class, new ContentObjectPropertyDescriptor[]
            {
                new ObjectRefPropertyDescriptor("Effect", "Effect", ContentObjectPropertyAccess.InspectableForReadingAndWriting, BaseContentClass.Class, null),
                new TimePropertyDescriptor("Start", "Start", ContentObjectPropertyAccess.InspectableForReadingAndWriting, 0L, null),
                new TimePropertyDescriptor("Length", "Length", ContentObjectPropertyAccess.InspectableForReadingAndWriting, 0L, null),
                new BoolPropertyDescriptor("IsEnabled", "IsEnabled", ContentObjectPropertyAccess.InspectableForReadingAndWriting, false, null)
            }, null);

        public static readonly ContentObjectType Type2D = new ContentObjectType("ColorEffectLayer2D", "ColorEffectLayer2D", Class2D);

        public static readonly ContentClass Class3D = new ContentClass("ColorEffectLayer3D", "ColorEffectLayer3D", "A layer of a layered colour effect.", Class, new ContentObjectPropertyDescriptor[]
            {
                new ObjectRefPropertyDescriptor("Effect", "Effect", ContentObjectPropertyAccess.InspectableForReadingAndWriting, BaseContentClass.Class, null),
                new TimePropertyDescriptor("Start", "Start", ContentObjectPropertyAccess.InspectableForReadingAndWriting, 0L, null),
                new TimePropertyDescriptor("Length", "Length", ContentObjectPropertyAccess.InspectableForReadingAndWriting, 0L, null),
                new BoolPropertyDescriptor("IsEnabled", "IsEnabled", ContentObjectPropertyAccess.InspectableForReadingAndWriting, false, null)
            }, null);

        public static readonly ContentObjectType Type3D = new ContentObjectType("ColorEffectLayer3D", "ColorEffectLayer3D", Class3D);
    }
}
