namespace Torverex.Contracts.Content
{
    /// <summary>
    /// The kind of media a media library item holds.
    /// </summary>
    public enum MediaFileType
    {
        None,
        Image,
        Video,
        Source
    }
}
