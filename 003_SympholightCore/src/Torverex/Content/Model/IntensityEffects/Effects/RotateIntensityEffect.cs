using Torverex.Content.Model;

namespace Torverex.Content.Model.IntensityEffects.Effects
{
    /// <summary>
    /// An intensity effect rotating another.
    /// </summary>
    public static class RotateIntensityEffect
    {
        public static readonly ContentClass Class = new ContentClass("RotateIntensityEffect", "RotateIntensityEffect", "An intensity effect rotating another.", RenderEffect.Class, new ContentObjectPropertyDescriptor[]
            {
                new ObjectRefPropertyDescriptor("MappedEffect", "MappedEffect", ContentObjectPropertyAccess.InspectableForReadingAndWriting, BaseContentClass.Class, null),
                new DoublePropertyDescriptor("Angle", "Angle", ContentObjectPropertyAccess.InspectableForReadingAndWriting, 0.0, null)
            }, null);

        public static readonly ContentObjectType Type = new ContentObjectType("RotateIntensityEffect", "RotateIntensityEffect", Class);
    }
}
