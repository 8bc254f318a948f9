/*
 * The image file extension kinds, written as upper-case members.
 */
namespace Sympholight.MediaLibrary.ViewModel
{
    public enum ImageProductExtensionType
    {
        BMP,
        GIF,
        JPG,
        PNG,
    }
}
