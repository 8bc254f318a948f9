using Torverex.Content.Model;

namespace Torverex.Content.Model.ColorEffects.Effects
{
    /// <summary>
    /// A colour effect clipping another.
    /// </summary>
    public static class ClippingColorEffect
    {
        public static readonly ContentClass Class = new ContentClass("ClippingColorEffect", "ClippingColorEffect", "A colour effect clipping another.", RenderEffect.Class, new ContentObjectPropertyDescriptor[]
            {
                new ObjectRefPropertyDescriptor("MappedEffect", "MappedEffect", ContentObjectPropertyAccess.InspectableForReadingAndWriting, BaseContentClass.Class, null),
                new DoublePropertyDescriptor("OffsetX", "OffsetX", ContentObjectPropertyAccess.InspectableForReadingAndWriting, 0.0, null),
                new DoublePropertyDescriptor("OffsetY", "OffsetY", ContentObjectPropertyAccess.InspectableForReadingAndWriting, 0.0, null),
                new DoublePropertyDescriptor("SizeX", "SizeX", ContentObjectPropertyAccess.InspectableForReadingAndWriting, 0.0, null),
                new DoublePropertyDescriptor("SizeY", "SizeY", ContentObjectPropertyAccess.InspectableForReadingAndWriting, 0.0, null)
            }, null);

        public static readonly ContentObjectType Type = new ContentObjectType("ClippingColorEffect", "ClippingColorEffect", Class);
    }
}
