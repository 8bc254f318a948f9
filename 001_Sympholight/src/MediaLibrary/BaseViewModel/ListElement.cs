namespace Sympholight.MediaLibrary.BaseViewModel
{
    /// <summary>
    /// One entry of the media library list: a category root, a folder, a file or a video source,
    /// known by its name and its element type.
    /// </summary>
    public class ListElement
    {
        public ListElement(string name, ListElementType type)
        {
            Name = name;
            Type = type;
        }

        public string Name { get; }

        public ListElementType Type { get; }
    }
}
