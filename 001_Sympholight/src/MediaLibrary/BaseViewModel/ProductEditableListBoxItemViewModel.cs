namespace Sympholight.MediaLibrary.BaseViewModel
{
    /// <summary>
    /// An item of the media library list box: the list element it shows and its indent level in
    /// the list.
    /// </summary>
    public class ProductEditableListBoxItemViewModel
    {
        public ProductEditableListBoxItemViewModel(ListElement key, int level)
        {
            Key = key;
            Level = level;
        }

        public ListElement Key { get; }

        public int Level { get; }
    }
}
