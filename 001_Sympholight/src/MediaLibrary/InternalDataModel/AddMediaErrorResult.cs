/*
 * The result of adding a media item: success, already present, unsupported, not added, or unknown.
 */
namespace Sympholight.MediaLibrary.InternalDataModel
{
    public enum AddMediaErrorResult
    {
        Ok,
        Exist,
        NotSupported,
        NotAdded,
        Unknown,
    }
}
