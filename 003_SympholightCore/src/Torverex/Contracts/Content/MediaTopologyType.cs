namespace Torverex.Contracts.Content
{
    /// <summary>
    /// The place of an item in the media library's tree.
    /// </summary>
    public enum MediaTopologyType
    {
        Root,
        Node,
        Leaf,
        Item,
        File,
        Image,
        Still,
        MediaItem,
        MediaFile
    }
}
