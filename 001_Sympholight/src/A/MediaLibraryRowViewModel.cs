using System.ComponentModel;
using Sympholight.MediaLibrary.BaseViewModel;

namespace A
{
    /// <summary>
    /// A row of the media library list: a folder or an image (videos are <see cref="VideoItemViewModel"/>),
    /// with its indent level and, for folders, whether its content is shown below it.
    /// </summary>
    internal class MediaLibraryRowViewModel : INotifyPropertyChanged
    {
        public string Name { get; set; }

        /// <summary>
        /// The id of the library item.
        /// </summary>
        public string ID { get; set; }

        public ListElementType Type { get; set; }

        public int Level { get; set; }

        /// <summary>
        /// The left indent of the row in the list.
        /// </summary>
        public double Indent => Level * 16;

        public bool IsExpanded { get; set; }

        public string SourceFilePath { get; set; }

        public string ImageThumbnailFilePath { get; set; }

        public int Width { get; set; }

        public int Height { get; set; }

        public bool IsFound { get; set; }

        public virtual string Detail => Type == ListElementType.Folder ? null : string.Format("{0}x{1}", Width, Height);

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
