/*
 * Classifies a media list entry as image, video, video source or unknown.
 */
namespace Sympholight.MediaLibrary.BaseViewModel
{
    public enum ListElementCategory
    {
        Image,

        Video,

        VideoSource,

        Unknown,
    }
}
