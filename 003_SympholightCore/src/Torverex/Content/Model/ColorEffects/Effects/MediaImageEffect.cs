using Torverex.Contracts.Internal.Content;
using Torverex.VideoInput.Contracts.SourcesManagement;

namespace Torverex.Content.Model.ColorEffects.Effects
{
    /// <summary>
    /// A colour effect showing an image of the media library over the whole space.
    /// </summary>
    public static class MediaImageEffect
    {
        public static readonly MediaImagePropertyDescriptor PropertyImage = new MediaImagePropertyDescriptor("Image", "Image", ContentObjectPropertyAccess.InspectableForReadingAndWriting, null, null);

        public static readonly DoublePropertyDescriptor PropertyBlackLevel = new DoublePropertyDescriptor("BlackLevel", "BlackLevel", ContentObjectPropertyAccess.InspectableForReadingAndWriting, 0.0, null);

        public static readonly DoublePropertyDescriptor PropertyGammaRed = new DoublePropertyDescriptor("GammaRed", "GammaRed", ContentObjectPropertyAccess.InspectableForReadingAndWriting, 1.0, null);

        public static readonly DoublePropertyDescriptor PropertyGammaBlue = new DoublePropertyDescriptor("GammaBlue", "GammaBlue", ContentObjectPropertyAccess.InspectableForReadingAndWriting, 1.0, null);

        public static readonly DoublePropertyDescriptor PropertyGammaGreen = new DoublePropertyDescriptor("GammaGreen", "GammaGreen", ContentObjectPropertyAccess.InspectableForReadingAndWriting, 1.0, null);

        public static readonly EnumPropertyDescriptor<AspectRatioMode> PropertyRatio = new EnumPropertyDescriptor<AspectRatioMode>("Ratio", "Ratio", ContentObjectPropertyAccess.InspectableForReadingAndWriting, new EnumPropertyType<AspectRatioMode>("AspectRatioMode"), default(AspectRatioMode), null);

        public static readonly ContentClass Class = new ContentClass("BitmapEffect", "BitmapEffect", "A colour effect showing an image of the media library over the whole space.", RenderEffect.Class, new ContentObjectPropertyDescriptor[]
            {
                PropertyImage, PropertyBlackLevel, PropertyGammaRed, PropertyGammaBlue, PropertyGammaGreen, PropertyRatio
            }, null);

        public static readonly ContentObjectType Type = new ContentObjectType("BitmapEffect", "BitmapEffect", Class);
    }
}
