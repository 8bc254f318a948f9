using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using Torverex.Content.MediaLibrary;
using Torverex.Contracts.Content;
using Torverex.Contracts.Internal.Content;
using Sympholight.MediaLibrary.BaseViewModel;
using Sympholight.MediaLibrary.ViewModel;

namespace A
{
    /// <summary>
    /// The media library list: the rows of the library's tree (folders first, by name; the
    /// content of an expanded folder below it, indented), and the adds and removes the list makes
    /// in the library.
    /// </summary>
    internal sealed class MediaLibraryLBViewModel
    {
        private static readonly ListElementComparer Comparer = new ListElementComparer();

        private readonly HashSet<Guid> _expanded = new HashSet<Guid>();

        public MediaLibraryLBViewModel(MediaManager mediaManager)
        {
            MediaManager = mediaManager;
        }

        public MediaManager MediaManager { get; }

        public ObservableCollection<MediaLibraryRowViewModel> Rows { get; } = new ObservableCollection<MediaLibraryRowViewModel>();

        public void Refill()
        {
            Rows.Clear();
            AddRows(MediaManager.Library.Elements, 0);
        }

        public void ToggleExpanded(MediaLibraryRowViewModel row)
        {
            var id = Guid.Parse(row.ID);
            if (!_expanded.Remove(id))
            {
                _expanded.Add(id);
            }
            Refill();
        }

        /// <summary>
        /// Adds the image and video files (known by their extension) into the selected folder, or
        /// beside the selected medium, else at the top.
        /// </summary>
        public void AddMedia(IEnumerable<string> fileNames, MediaLibraryRowViewModel selected)
        {
            var parentId = GetParentId(selected);
            foreach (var fileName in fileNames)
            {
                var extension = Path.GetExtension(fileName).TrimStart('.');
                var category = Enum.GetNames(typeof(ImageProductExtensionType)).Contains(extension, StringComparer.OrdinalIgnoreCase) ? MediaFileType.Image
                    : Enum.GetNames(typeof(VideoProductExtensionType)).Contains(extension, StringComparer.OrdinalIgnoreCase) ? MediaFileType.Video : MediaFileType.None;
                if (category != MediaFileType.None)
                {
                    MediaManager.Add(this, Path.GetFileNameWithoutExtension(fileName), fileName, parentId, MediaTopologyType.MediaFile, category);
                }
            }
        }

        /// <summary>
        /// Adds a folder where <see cref="AddMedia"/> adds media, of its parent's category.
        /// </summary>
        public void AddFolder(string name, MediaLibraryRowViewModel selected)
        {
            var parentId = GetParentId(selected);
            var parent = MediaManager.FindById(parentId);
            _expanded.Add(parentId);
            MediaManager.Add(this, name, null, parentId, MediaTopologyType.Node, parent?.Category ?? MediaFileType.None);
        }

        public void Remove(IEnumerable<MediaLibraryRowViewModel> rows)
        {
            foreach (var row in rows.ToList())
            {
                MediaManager.Remove(Guid.Parse(row.ID));
            }
        }

        /// <summary>
        /// The library item of the row and the full path of its file (null for a folder).
        /// </summary>
        public IMediaLibraryItemInternal GetItem(MediaLibraryRowViewModel row, out string filePath)
        {
            var item = MediaManager.FindById(Guid.Parse(row.ID));
            filePath = item is IMediaLibraryImageItemInternal medium ? Path.Combine(MediaManager.LibraryRootPath, medium.TranscodedFilePath) : null;
            return item;
        }

        private Guid GetParentId(MediaLibraryRowViewModel selected)
        {
            if (selected == null)
            {
                return Guid.Empty;
            }
            var item = MediaManager.FindById(Guid.Parse(selected.ID));
            return item == null ? Guid.Empty : item.ItemType == MediaTopologyType.Node ? item.Id : item.Parent?.Id ?? Guid.Empty;
        }

        private void AddRows(IEnumerable<IMediaLibraryItemInternal> items, int level)
        {
            var rows = items.Select(item => (item, row: CreateRow(item, level))).ToList();
            rows.Sort((x, y) => Comparer.Compare(new ListElement(x.row.Name, x.row.Type), new ListElement(y.row.Name, y.row.Type)));
            foreach (var (item, row) in rows)
            {
                Rows.Add(row);
                if (row.IsExpanded)
                {
                    AddRows(item.Children, level + 1);
                }
            }
        }

        private MediaLibraryRowViewModel CreateRow(IMediaLibraryItemInternal item, int level)
        {
            MediaLibraryRowViewModel row;
            if (item is IMediaLibraryVideoItemInternal video)
            {
                var videoRow = new VideoItemViewModel(this);
                videoRow.Load(video);
                row = videoRow;
            }
            else
            {
                row = new MediaLibraryRowViewModel { Name = item.DisplayName, ID = item.Id.ToString() };
                if (item is IMediaLibraryImageItemInternal image)
                {
                    row.Width = image.Width;
                    row.Height = image.Height;
                }
            }
            row.Type = item.ItemType == MediaTopologyType.Node ? ListElementType.Folder : ListElementType.File;
            row.Level = level;
            row.IsExpanded = _expanded.Contains(item.Id);
            return row;
        }
    }
}
