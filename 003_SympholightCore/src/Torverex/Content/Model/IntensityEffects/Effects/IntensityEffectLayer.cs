using Torverex.Content.Model;

namespace Torverex.Content.Model.IntensityEffects.Effects
{
    /// <summary>
    /// A layer of a layered intensity effect.
    /// </summary>
    public static class IntensityEffectLayer
    {
        public static readonly ContentClass Class = new ContentClass("IntensityEffectLayer", "IntensityEffectLayer", "A layer of a layered intensity effect.", EffectLayer.Class, null, null);

        public static readonly ContentClass Class1D = new ContentClass("IntensityEffectLayer1D", "IntensityEffectLayer1D", "A layer of a layered intensity effect.", Class, new ContentObjectPropertyDescriptor[]
            {
                new ObjectRefPropertyDescriptor("Effect", "Effect", ContentObjectPropertyAccess.InspectableForReadingAndWriting, BaseContentClass.Class, null),
                new TimePropertyDescriptor("Start", "Start", ContentObjectPropertyAccess.InspectableForReadingAndWriting, 0L, null),
                new TimePropertyDescriptor("Length", "Length", ContentObjectPropertyAccess.InspectableForReadingAndWriting, 0L, null),
                new BoolPropertyDescriptor("IsEnabled", "IsEnabled", ContentObjectPropertyAccess.InspectableForReadingAndWriting, false, null)
            }, null);

        public static readonly ContentObjectType Type1D = new ContentObjectType("IntensityEffectLayer1D", "IntensityEffectLayer1D", Class1D);

        public static readonly ContentClass Class2D = new ContentClass("IntensityEffectLayer2D", "IntensityEffectLayer2D", "A layer of a layered intensity effect.", Class, new ContentObjectPropertyDescriptor[]
            {
                new ObjectRefPropertyDescriptor("Effect", "Effect", ContentObjectPropertyAccess.InspectableForReadingAndWriting, BaseContentClass.Class, null),
                new TimePropertyDescriptor("Start", "Start", ContentObjectPropertyAccess.InspectableForReadingAndWriting, 0L, null),
                new TimePropertyDescriptor("Length", "Length", ContentObjectPropertyAccess.InspectableForReadingAndWriting, 0L, null),
                new BoolPropertyDescriptor("IsEnabled", "IsEnabled", ContentObjectPropertyAccess.InspectableForReadingAndWriting, false, null)
            }, null);

        public static readonly ContentObjectType Type2D = new ContentObjectType("IntensityEffectLayer2D", "IntensityEffectLayer2D", Class2D);

        public static readonly ContentClass Class3D = new ContentClass("IntensityEffectLayer3D", "IntensityEffectLayer3D", "A layer of a layered intensity effect.", Class, new ContentObjectPropertyDescriptor[]
            {
                new ObjectRefPropertyDescriptor("Effect", "Effect", ContentObjectPropertyAccess.InspectableForReadingAndWriting, BaseContentClass.Class, null),
                new TimePropertyDescriptor("Start", "Start", ContentObjectPropertyAccess.InspectableForReadingAndWriting, 0L, null),
                new TimePropertyDescriptor("Length", "Length", ContentObjectPropertyAccess.InspectableForReadingAndWriting, 0L, null),
                new BoolPropertyDescriptor("IsEnabled", "IsEnabled", ContentObjectPropertyAccess.InspectableForReadingAndWriting, false, null)
            }, null);

        public static readonly ContentObjectType Type3D = new ContentObjectType("IntensityEffectLayer3D", "IntensityEffectLayer3D", Class3D);
    }
}
