using Torverex.Content.Model;

namespace Torverex.Content.Model.ColorEffects.Effects
{
    /// <summary>
    /// A colour effect flipping another.
    /// </summary>
    public static class FlipColorEffect
    {
        public static readonly ContentClass Class = new ContentClass("FlipColorEffect", "FlipColorEffect", "A colour effect flipping another.", RenderEffect.Class, new ContentObjectPropertyDescriptor[]
            {
                new ObjectRefPropertyDescriptor("MappedEffect", "MappedEffect", ContentObjectPropertyAccess.InspectableForReadingAndWriting, BaseContentClass.Class, null),
                new BoolPropertyDescriptor("FlipHorizontally", "FlipHorizontally", ContentObjectPropertyAccess.InspectableForReadingAndWriting, false, null),
                new BoolPropertyDescriptor("FlipVertically", "FlipVertically", ContentObjectPropertyAccess.InspectableForReadingAndWriting, false, null)
            }, null);

        public static readonly ContentObjectType Type = new ContentObjectType("FlipColorEffect", "FlipColorEffect", Class);
    }
}
