using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Ionic.Zip;
using log4net;
using Torverex.Contracts.Content;
using Torverex.Contracts.Internal.Content;
using Torverex.Fundamentals.DependencyInjection;

namespace Torverex.Content.MediaLibrary
{
    /// <summary>
    /// Packs the media a show uses into the show archive and unpacks it into the media library:
    /// the library definition (<see cref="MediaManager.LibraryFileName"/>, holding only the used
    /// items and the folders above them) and the items' files, by their names in the library.
    /// </summary>
    [SingletonService(typeof(PackageManager))]
    public sealed class PackageManager
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(PackageManager));

        private readonly MediaManager mediaManager;

        /// <summary>
        /// Creates the package manager of <paramref name="mediaManager"/>'s library;
        /// <paramref name="isDenoPlatform"/> tells that the instance runs on a Deno device.
        /// </summary>
        public PackageManager(MediaManager mediaManager, bool isDenoPlatform = false)
        {
            this.mediaManager = mediaManager;
            IsDenoPlatform = isDenoPlatform;
        }

        public bool IsDenoPlatform { get; }

        /// <summary>
        /// Returns the archive entries for <paramref name="usedMediaItems"/>, or null when a file of
        /// the library can't be read.
        /// </summary>
        public Dictionary<string, Stream> ExportToFile(IList<IMediaLibraryImageItemInternal> usedMediaItems)
        {
            var entries = new Dictionary<string, Stream>(StringComparer.OrdinalIgnoreCase);
            try
            {
                var library = new MediaLibraryXml();
                var copies = new Dictionary<Guid, IMediaLibraryItemInternal>();
                foreach (var item in usedMediaItems.Where(item => item != null))
                {
                    AddWithParents(library, copies, item);
                    foreach (var fileName in new[] { item.TranscodedFilePath, item.ThumbnailPath })
                    {
                        if (string.IsNullOrEmpty(fileName) || entries.ContainsKey(fileName))
                            continue;

                        entries.Add(fileName, File.OpenRead(Path.Combine(mediaManager.LibraryRootPath, fileName)));
                    }
                }

                var definition = new MemoryStream();
                library.SaveToXml(definition);
                definition.Position = 0;
                entries.Add(MediaManager.LibraryFileName, definition);
                return entries;
            }
            catch (Exception ex)
            {
                Log.Error("The media of the show can't be read.", ex);
                foreach (var stream in entries.Values)
                    stream.Dispose();

                return null;
            }
        }

        /// <summary>
        /// Adds the media of the archive to the library: its files where the library lacks them,
        /// its items where the library has none of that ID. Returns false with
        /// <paramref name="libraryDefinitionMissing"/> set when the archive holds no readable
        /// library definition, and with it cleared when a media file can't be unpacked.
        /// </summary>
        public bool ImportFromFile(ZipFile zipFile, out bool libraryDefinitionMissing)
        {
            libraryDefinitionMissing = true;
            var definition = zipFile.Entries.FirstOrDefault(entry => string.Equals(entry.FileName, MediaManager.LibraryFileName, StringComparison.OrdinalIgnoreCase));
            if (definition == null)
                return false;

            MediaLibraryXml library;
            try
            {
                using (var stream = definition.OpenReader())
                {
                    library = MediaLibraryXml.FromXml(stream);
                }
            }
            catch (Exception ex)
            {
                Log.Error("The media library definition of the show can't be read.", ex);
                return false;
            }

            libraryDefinitionMissing = false;
            try
            {
                foreach (var item in MediaManager.GetMediaItems(library))
                {
                    foreach (var fileName in new[] { item.TranscodedFilePath, item.ThumbnailPath })
                    {
                        var target = string.IsNullOrEmpty(fileName) ? null : Path.Combine(mediaManager.LibraryRootPath, fileName);
                        if (target == null || File.Exists(target))
                            continue;

                        var entry = zipFile.Entries.FirstOrDefault(e => string.Equals(e.FileName, fileName, StringComparison.OrdinalIgnoreCase));
                        if (entry == null)
                            continue;

                        using (var file = File.Create(target))
                        {
                            entry.Extract(file);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Error("The media files of the show can't be unpacked.", ex);
                return false;
            }

            foreach (var element in library.Elements.ToList())
                Merge(null, element);

            mediaManager.SaveLibraryToXml();
            return true;
        }

        /// <summary>
        /// Copies <paramref name="item"/> and the folders above it into <paramref name="library"/>,
        /// each once.
        /// </summary>
        private static IMediaLibraryItemInternal AddWithParents(MediaLibraryXml library, Dictionary<Guid, IMediaLibraryItemInternal> copies, IMediaLibraryItemInternal item)
        {
            if (copies.TryGetValue(item.Id, out var copy))
                return copy;

            copy = Copy(item);
            copies.Add(item.Id, copy);
            if (item.Parent == null)
                library.AddElement(copy);
            else
                AddWithParents(library, copies, item.Parent).AddChild(copy);

            return copy;
        }

        private static MediaLibraryItem Copy(IMediaLibraryItemInternal item)
        {
            MediaLibraryItem copy;
            if (item is IMediaLibraryVideoItemInternal video)
            {
                copy = new MediaLibraryVideoItem
                {
                    EncodedWidth = video.EncodedWidth,
                    EncodedHeight = video.EncodedHeight,
                    Duration = video.Duration,
                    Framerate = video.Framerate
                };
            }
            else if (item is IMediaLibraryImageItemInternal)
            {
                copy = new MediaLibraryImageItem();
            }
            else
            {
                copy = new MediaLibraryItem();
            }

            if (item is IMediaLibraryImageItemInternal image)
            {
                var imageCopy = (MediaLibraryImageItem)copy;
                imageCopy.Width = image.Width;
                imageCopy.Height = image.Height;
                imageCopy.Hash = image.Hash;
                imageCopy.OriginalFilePath = image.OriginalFilePath;
                imageCopy.ThumbnailPath = image.ThumbnailPath;
                imageCopy.TranscodedFilePath = image.TranscodedFilePath;
            }

            copy.Id = item.Id;
            copy.DisplayName = item.DisplayName;
            copy.ItemType = item.ItemType;
            copy.Category = item.Category;
            return copy;
        }

        /// <summary>
        /// Puts <paramref name="item"/> below <paramref name="parent"/> (null: at the top) unless
        /// the library has an item of its ID; the children follow into the existing or new item.
        /// </summary>
        private void Merge(IMediaLibraryItemInternal parent, IMediaLibraryItemInternal item)
        {
            var children = item.Children?.ToList() ?? new List<IMediaLibraryItemInternal>();
            var existing = mediaManager.FindById(item.Id);
            if (existing == null)
            {
                if (item is MediaLibraryItem libraryItem)
                    libraryItem.Children = new List<IMediaLibraryItemInternal>();

                if (parent == null)
                    mediaManager.Library.AddElement(item);
                else
                    parent.AddChild(item);

                existing = item;
            }

            foreach (var child in children)
                Merge(existing, child);
        }
    }
}
