using Torverex.Contracts.Internal.Content;
using Torverex.VideoInput.Contracts.SourcesManagement;

namespace Torverex.Content.Model.ColorEffects.Effects
{
    /// <summary>
    /// A colour effect playing a video of the media library over the whole space.
    /// </summary>
    public static class MediaVideoEffect
    {
        public static readonly ContentObjectPropertyDescriptor<IMediaLibraryVideoItemInternal, IMediaLibraryVideoItemInternal> PropertyVideo = new ContentObjectPropertyDescriptor<IMediaLibraryVideoItemInternal, IMediaLibraryVideoItemInternal>("Video", "Video", ContentObjectPropertyAccess.InspectableForReadingAndWriting, (MediaVideoPropertyType)MediaVideoProperty.Type, null, null);

        public static readonly BoolPropertyDescriptor PropertyRepeat = new BoolPropertyDescriptor("Repeat", "Repeat", ContentObjectPropertyAccess.InspectableForReadingAndWriting, true, null);

        /// <summary>
        /// The frames per second the video is played at; a new effect takes the video's own rate.
        /// </summary>
        public static readonly DoublePropertyDescriptor PropertyFps = new DoublePropertyDescriptor("FrameRate", "FrameRate", ContentObjectPropertyAccess.InspectableForReadingAndWriting, 25.0, null);

        public static readonly DoublePropertyDescriptor PropertyBlackLevel = new DoublePropertyDescriptor("BlackLevel", "BlackLevel", ContentObjectPropertyAccess.InspectableForReadingAndWriting, 0.0, null);

        public static readonly DoublePropertyDescriptor PropertyGammaRed = new DoublePropertyDescriptor("GammaRed", "GammaRed", ContentObjectPropertyAccess.InspectableForReadingAndWriting, 1.0, null);

        public static readonly DoublePropertyDescriptor PropertyGammaBlue = new DoublePropertyDescriptor("GammaBlue", "GammaBlue", ContentObjectPropertyAccess.InspectableForReadingAndWriting, 1.0, null);

        public static readonly DoublePropertyDescriptor PropertyGammaGreen = new DoublePropertyDescriptor("GammaGreen", "GammaGreen", ContentObjectPropertyAccess.InspectableForReadingAndWriting, 1.0, null);

        public static readonly EnumPropertyDescriptor<AspectRatioMode> PropertyRatio = new EnumPropertyDescriptor<AspectRatioMode>("Ratio", "Ratio", ContentObjectPropertyAccess.InspectableForReadingAndWriting, new EnumPropertyType<AspectRatioMode>("AspectRatioMode"), default(AspectRatioMode), null);

        public static readonly ContentClass Class = new ContentClass("VideoEffect", "VideoEffect", "A colour effect playing a video of the media library over the whole space.", RenderEffect.Class, new ContentObjectPropertyDescriptor[]
            {
                PropertyVideo, PropertyRepeat, PropertyFps, PropertyBlackLevel, PropertyGammaRed, PropertyGammaBlue, PropertyGammaGreen, PropertyRatio
            }, null);

        public static readonly ContentObjectType Type = new ContentObjectType("VideoEffect", "VideoEffect", Class);
    }
}
