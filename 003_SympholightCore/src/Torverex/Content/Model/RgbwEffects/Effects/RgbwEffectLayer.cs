using Torverex.Content.Model;

namespace Torverex.Content.Model.RgbwEffects.Effects
{
    /// <summary>
    /// A layer of a layered RGBW effect.
    /// </summary>
    public static class RgbwEffectLayer
    {
        public static readonly ContentClass Class = new ContentClass("RgbwEffectLayer", "RgbwEffectLayer", "A layer of a layered RGBW effect.", EffectLayer.Class, null, null);

        public static readonly ContentClass Class1D = new ContentClass("RGBWEffectLayer1D", "RGBWEffectLayer1D", "A layer of a layered RGBW effect.", Class, new ContentObjectPropertyDescriptor[]
            {
                new ObjectRefPropertyDescriptor("Effect", "Effect", ContentObjectPropertyAccess.InspectableForReadingAndWriting, BaseContentClass.Class, null),
                new TimePropertyDescriptor("Start", "Start", ContentObjectPropertyAccess.InspectableForReadingAndWriting, 0L, null),
                new TimePropertyDescriptor("Length", "Length", ContentObjectPropertyAccess.InspectableForReadingAndWriting, 0L, null),
                new BoolPropertyDescriptor("IsEnabled", "IsEnabled", ContentObjectPropertyAccess.InspectableForReadingAndWriting, false, null)
            }, null);

        public static readonly ContentObjectType Type1D = new ContentObjectType("RGBWEffectLayer1D", "RGBWEffectLayer1D", Class1D);

        public static readonly ContentClass Class2D = new ContentClass("RGBWEffectLayer2D", "RGBWEffectLayer2D", "A layer of a layered RGBW effect.", Class, new ContentObjectPropertyDescriptor[]
            {
                new ObjectRefPropertyDescriptor("Effect", "Effect", ContentObjectPropertyAccess.InspectableForReadingAndWriting, BaseContentClass.Class, null),
                new TimePropertyDescriptor("Start", "Start", ContentObjectPropertyAccess.InspectableForReadingAndWriting, 0L, null),
                new TimePropertyDescriptor("Length", "Length", ContentObjectPropertyAccess.InspectableForReadingAndWriting, 0L, null),
                new BoolPropertyDescriptor("IsEnabled", "IsEnabled", ContentObjectPropertyAccess.InspectableForReadingAndWriting, false, null)
            }, null);

        public static readonly ContentObjectType Type2D = new ContentObjectType("RGBWEffectLayer2D", "RGBWEffectLayer2D", Class2D);

        public static readonly ContentClass Class3D = new ContentClass("RGBWEffectLayer3D", "RGBWEffectLayer3D", "A layer of a layered RGBW effect.", Class, new ContentObjectPropertyDescriptor[]
            {
                new ObjectRefPropertyDescriptor("Effect", "Effect", ContentObjectPropertyAccess.InspectableForReadingAndWriting, BaseContentClass.Class, null),
                new TimePropertyDescriptor("Start", "Start", ContentObjectPropertyAccess.InspectableForReadingAndWriting, 0L, null),
                new TimePropertyDescriptor("Length", "Length", ContentObjectPropertyAccess.InspectableForReadingAndWriting, 0L, null),
                new BoolPropertyDescriptor("IsEnabled", "IsEnabled", ContentObjectPropertyAccess.InspectableForReadingAndWriting, false, null)
            }, null);

        public static readonly ContentObjectType Type3D = new ContentObjectType("RGBWEffectLayer3D", "RGBWEffectLayer3D", Class3D);
    }
}
