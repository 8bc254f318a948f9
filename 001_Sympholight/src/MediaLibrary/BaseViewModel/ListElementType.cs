namespace Sympholight.MediaLibrary.BaseViewModel
{
    /// <summary>
    /// Root is zero, so an unset element type reads as a category root.
    /// </summary>
    public enum ListElementType
    {
        /// <summary>
        /// Category
        /// </summary>
        Root,

        /// <summary>
        /// Folder
        /// </summary>
        Folder,

        /// <summary>
        /// File extension (child)
        /// </summary>
        File,

        /// <summary>
        /// Source (child)
        /// </summary>
        Source,

        /// <summary>
        /// FolderFile, VideoSource, ...
        /// </summary>
        Unknown,
    }
}
