using Torverex.Contracts.Internal.Content;
using Torverex.VideoInput.Contracts.SourcesManagement;

namespace Torverex.Content.Model.ColorEffects.Effects
{
    /// <summary>
    /// A colour effect showing a live video source over the whole space.
    /// </summary>
    public static class MediaLiveVideoStreamEffect
    {
        public static readonly ContentObjectPropertyDescriptor<IVideoSourceDescriptor, IVideoSourceDescriptor> PropertyVideoSource = new ContentObjectPropertyDescriptor<IVideoSourceDescriptor, IVideoSourceDescriptor>("Source", "Source", ContentObjectPropertyAccess.InspectableForReadingAndWriting, (MediaVideoSourcePropertyType)MediaVideoSourceProperty.Type, null, null);

        public static readonly DoublePropertyDescriptor PropertyBlackLevel = new DoublePropertyDescriptor("BlackLevel", "BlackLevel", ContentObjectPropertyAccess.InspectableForReadingAndWriting, 0.0, null);

        public static readonly DoublePropertyDescriptor PropertyGammaRed = new DoublePropertyDescriptor("GammaRed", "GammaRed", ContentObjectPropertyAccess.InspectableForReadingAndWriting, 1.0, null);

        public static readonly DoublePropertyDescriptor PropertyGammaBlue = new DoublePropertyDescriptor("GammaBlue", "GammaBlue", ContentObjectPropertyAccess.InspectableForReadingAndWriting, 1.0, null);

        public static readonly DoublePropertyDescriptor PropertyGammaGreen = new DoublePropertyDescriptor("GammaGreen", "GammaGreen", ContentObjectPropertyAccess.InspectableForReadingAndWriting, 1.0, null);

        public static readonly EnumPropertyDescriptor<AspectRatioMode> PropertyRatio = new EnumPropertyDescriptor<AspectRatioMode>("Ratio", "Ratio", ContentObjectPropertyAccess.InspectableForReadingAndWriting, new EnumPropertyType<AspectRatioMode>("AspectRatioMode"), default(AspectRatioMode), null);

        public static readonly ContentClass Class = new ContentClass("LiveVideoEffect", "LiveVideoEffect", "A colour effect showing a live video source over the whole space.", RenderEffect.Class, new ContentObjectPropertyDescriptor[]
            {
                PropertyVideoSource, PropertyBlackLevel, PropertyGammaRed, PropertyGammaBlue, PropertyGammaGreen, PropertyRatio
            }, null);

        public static readonly ContentObjectType Type = new ContentObjectType("LiveVideoEffect", "LiveVideoEffect", Class);
    }
}
