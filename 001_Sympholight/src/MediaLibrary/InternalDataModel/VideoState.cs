/*
 * The two states a video can be in: normal, or in progress.
 */
namespace Sympholight.MediaLibrary.InternalDataModel
{
    public enum VideoState
    {
        Normal,
        Progress,
    }
}
