using Torverex.Content.Model;

namespace Torverex.Content.Model.ColorEffects.Effects
{
    /// <summary>
    /// A colour effect rotating another.
    /// </summary>
    public static class RotateColorEffect
    {
        public static readonly ContentClass Class = new ContentClass("RotateColorEffect", "RotateColorEffect", "A colour effect rotating another.", RenderEffect.Class, new ContentObjectPropertyDescriptor[]
            {
                new ObjectRefPropertyDescriptor("MappedEffect", "MappedEffect", ContentObjectPropertyAccess.InspectableForReadingAndWriting, BaseContentClass.Class, null),
                new DoublePropertyDescriptor("Angle", "Angle", ContentObjectPropertyAccess.InspectableForReadingAndWriting, 0.0, null)
            }, null);

        public static readonly ContentObjectType Type = new ContentObjectType("RotateColorEffect", "RotateColorEffect", Class);
    }
}
