using Torverex.Content.Model;

namespace Torverex.Content.Model.IntensityEffects.Effects
{
    /// <summary>
    /// An intensity effect clipping another.
    /// </summary>
    public static class ClippingIntensityEffect
    {
        public static readonly ContentClass Class = new ContentClass("ClippingIntensityEffect", "ClippingIntensityEffect", "An intensity effect clipping another.", RenderEffect.Class, new ContentObjectPropertyDescriptor[]
            {
                new ObjectRefPropertyDescriptor("MappedEffect", "MappedEffect", ContentObjectPropertyAccess.InspectableForReadingAndWriting, BaseContentClass.Class, null),
                new DoublePropertyDescriptor("OffsetX", "OffsetX", ContentObjectPropertyAccess.InspectableForReadingAndWriting, 0.0, null),
                new DoublePropertyDescriptor("OffsetY", "OffsetY", ContentObjectPropertyAccess.InspectableForReadingAndWriting, 0.0, null),
                new DoublePropertyDescriptor("SizeX", "SizeX", ContentObjectPropertyAccess.InspectableForReadingAndWriting, 0.0, null),
                new DoublePropertyDescriptor("SizeY", "SizeY", ContentObjectPropertyAccess.InspectableForReadingAndWriting, 0.0, null)
            }, null);

        public static readonly ContentObjectType Type = new ContentObjectType("ClippingIntensityEffect", "ClippingIntensityEffect", Class);
    }
}
