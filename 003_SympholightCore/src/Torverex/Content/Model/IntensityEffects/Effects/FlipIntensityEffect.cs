using Torverex.Content.Model;

namespace Torverex.Content.Model.IntensityEffects.Effects
{
    /// <summary>
    /// An intensity effect flipping another.
    /// </summary>
    public static class FlipIntensityEffect
    {
        public static readonly ContentClass Class = new ContentClass("FlipIntensityEffect", "FlipIntensityEffect", "An intensity effect flipping another.", RenderEffect.Class, new ContentObjectPropertyDescriptor[]
            {
                new ObjectRefPropertyDescriptor("MappedEffect", "MappedEffect", ContentObjectPropertyAccess.InspectableForReadingAndWriting, BaseContentClass.Class, null),
                new BoolPropertyDescriptor("FlipHorizontally", "FlipHorizontally", ContentObjectPropertyAccess.InspectableForReadingAndWriting, false, null),
                new BoolPropertyDescriptor("FlipVertically", "FlipVertically", ContentObjectPropertyAccess.InspectableForReadingAndWriting, false, null)
            }, null);

        public static readonly ContentObjectType Type = new ContentObjectType("FlipIntensityEffect", "FlipIntensityEffect", Class);
    }
}
