using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using log4net;
using Torverex.Contracts.Content;
using Torverex.Contracts.Internal;
using Torverex.Contracts.Internal.Common;
using Torverex.Contracts.Internal.Content;
using Torverex.Fundamentals.DependencyInjection;

namespace Torverex.Content.MediaLibrary
{
    /// <summary>
    /// The media library of the installation: the media files in its root folder and the tree of
    /// items describing them, kept in the library file in that folder.
    /// </summary>
    [SingletonService(typeof(MediaManager))]
    public class MediaManager
    {
        /// <summary>
        /// The file in the library's root folder that holds the item tree.
        /// </summary>
        public const string LibraryFileName = "MediaLibrary.xml";

        private static readonly ILog Log = LogManager.GetLogger(typeof(MediaManager));

        private readonly object _sync = new object();

        public MediaManager(IPathHelper pathHelper)
            : this(Path.Combine(pathHelper.DataRootDirectory, "MediaLibrary"))
        {
        }

        /// <summary>
        /// Opens the library in <paramref name="libraryRootPath"/>; a missing library is empty, an
        /// unreadable one sets <see cref="LibraryLoadError"/>.
        /// </summary>
        public MediaManager(string libraryRootPath)
        {
            LibraryRootPath = libraryRootPath;
            Directory.CreateDirectory(LibraryRootPath);
            Library = new MediaLibraryXml();

            var file = Path.Combine(LibraryRootPath, LibraryFileName);
            if (File.Exists(file))
            {
                try
                {
                    using (var stream = File.OpenRead(file))
                    {
                        Library = MediaLibraryXml.FromXml(stream);
                    }
                }
                catch (Exception ex)
                {
                    Log.Error("The media library " + file + " can't be read.", ex);
                    LibraryLoadError = true;
                }
            }
        }

        public string LibraryRootPath { get; }

        public MediaLibraryXml Library { get; private set; }

        /// <summary>
        /// True when the library file couldn't be read; <see cref="ResetLibrary"/> starts an empty one.
        /// </summary>
        public bool LibraryLoadError { get; private set; }

        /// <summary>
        /// Raised when the library changed; the value is the changed item, or null for the whole library.
        /// </summary>
        public event EventHandler<ValueEventArgs<IMediaLibraryItemInternal>> LibraryChanged;

        public void FireLibraryChanged(IMediaLibraryItemInternal item)
        {
            LibraryChanged?.Invoke(this, new ValueEventArgs<IMediaLibraryItemInternal>(item));
        }

        /// <summary>
        /// Writes the item tree to the library file, through a temporary file so that a failure
        /// leaves the old file.
        /// </summary>
        public void SaveLibraryToXml()
        {
            lock (_sync)
            {
                var file = Path.Combine(LibraryRootPath, LibraryFileName);
                var temp = file + ".tmp";
                using (var stream = File.Create(temp))
                {
                    Library.SaveToXml(stream);
                }
                if (File.Exists(file))
                {
                    File.Delete(file);
                }
                File.Move(temp, file);
            }
        }

        /// <summary>
        /// Starts an empty library.
        /// </summary>
        public void ResetLibrary()
        {
            Library = new MediaLibraryXml();
            LibraryLoadError = false;
            SaveLibraryToXml();
            FireLibraryChanged(null);
        }

        public IMediaLibraryItemInternal FindById(Guid id)
        {
            return FindById(Library, id);
        }

        /// <summary>
        /// The item with <paramref name="id"/> anywhere in the tree of <paramref name="library"/>; null if none.
        /// </summary>
        public static IMediaLibraryItemInternal FindById(MediaLibraryXml library, Guid id)
        {
            return library == null ? null : Flatten(library.Elements).FirstOrDefault(i => i.Id == id);
        }

        public IMediaLibraryImageItemInternal[] GetMediaItems()
        {
            return GetMediaItems(Library);
        }

        /// <summary>
        /// All media (images and videos) in the tree of <paramref name="library"/>.
        /// </summary>
        public static IMediaLibraryImageItemInternal[] GetMediaItems(MediaLibraryXml library)
        {
            return library == null ? new IMediaLibraryImageItemInternal[0] : Flatten(library.Elements).OfType<IMediaLibraryImageItemInternal>().ToArray();
        }

        /// <summary>
        /// Makes each item below <paramref name="element"/> name its parent.
        /// </summary>
        public static void FixParentChildRelation(IMediaLibraryItemInternal element)
        {
            if (element.Children == null)
            {
                return;
            }
            foreach (var child in element.Children)
            {
                child.Parent = element;
                FixParentChildRelation(child);
            }
        }

        /// <summary>
        /// Copies a file into the library, named by its content's hash, and adds an item for it
        /// below the item <paramref name="parentId"/> (or at the top). A folder
        /// (<see cref="MediaTopologyType.Node"/>) needs no file.
        /// </summary>
        public IMediaLibraryItemInternal Add(object sender, string displayName, string sourceFilePath, Guid parentId, MediaTopologyType itemType, MediaFileType category)
        {
            MediaLibraryItem item;
            if (itemType == MediaTopologyType.Node || category == MediaFileType.None)
            {
                item = new MediaLibraryItem();
            }
            else
            {
                string hash;
                using (var stream = File.OpenRead(sourceFilePath))
                using (var sha = SHA1.Create())
                {
                    hash = BitConverter.ToString(sha.ComputeHash(stream)).Replace("-", string.Empty);
                }

                var fileName = hash + Path.GetExtension(sourceFilePath);
                var target = Path.Combine(LibraryRootPath, fileName);
                if (!File.Exists(target))
                {
                    File.Copy(sourceFilePath, target);
                }

                var media = category == MediaFileType.Video ? new MediaLibraryVideoItem() : new MediaLibraryImageItem();
                media.Hash = hash;
                media.OriginalFilePath = Path.GetFileName(sourceFilePath);
                media.TranscodedFilePath = fileName;
                media.ThumbnailPath = fileName;
                item = media;
            }

            item.Id = Guid.NewGuid();
            item.DisplayName = displayName;
            item.ItemType = itemType;
            item.Category = category;

            lock (_sync)
            {
                var parent = parentId == Guid.Empty ? null : FindById(parentId);
                if (parent != null)
                {
                    parent.AddChild(item);
                }
                else
                {
                    Library.AddElement(item);
                }
            }

            SaveLibraryToXml();
            FireLibraryChanged(item);
            return item;
        }

        /// <summary>
        /// Removes the item <paramref name="id"/> with all below it, and the files that no
        /// remaining medium names.
        /// </summary>
        public void Remove(Guid id)
        {
            lock (_sync)
            {
                var item = FindById(id);
                if (item == null)
                {
                    return;
                }
                Detach(item);
                DeleteFiles(Flatten(new[] { item }).OfType<IMediaLibraryImageItemInternal>(), GetMediaItems());
            }

            SaveLibraryToXml();
            FireLibraryChanged(null);
        }

        /// <summary>
        /// Removes the media that no show uses, with their files; folders stay.
        /// </summary>
        public void TidyUp(IEnumerable<IMediaLibraryImageItemInternal> usedItems)
        {
            var used = new HashSet<Guid>((usedItems ?? Enumerable.Empty<IMediaLibraryImageItemInternal>()).Where(i => i != null).Select(i => i.Id));
            var unused = GetMediaItems().Where(i => !used.Contains(i.Id)).ToList();

            lock (_sync)
            {
                foreach (var item in unused)
                {
                    Detach(item);
                }

                DeleteFiles(unused, GetMediaItems().Where(i => used.Contains(i.Id)));
            }

            SaveLibraryToXml();
            FireLibraryChanged(null);
        }

        private void Detach(IMediaLibraryItemInternal item)
        {
            if (item.Parent != null)
            {
                ((MediaLibraryItem)item.Parent).Children.Remove(item);
            }
            else
            {
                Library.Elements.Remove(item);
            }
        }

        /// <summary>
        /// Deletes the files of the removed media that none of the kept media names.
        /// </summary>
        private void DeleteFiles(IEnumerable<IMediaLibraryImageItemInternal> removed, IEnumerable<IMediaLibraryImageItemInternal> kept)
        {
            var keptPaths = new HashSet<string>(kept.SelectMany(i => new[] { i.TranscodedFilePath, i.ThumbnailPath }).Where(p => p != null));
            foreach (var path in removed.SelectMany(i => new[] { i.TranscodedFilePath, i.ThumbnailPath }).Where(p => p != null && !keptPaths.Contains(p)).Distinct())
            {
                var file = Path.Combine(LibraryRootPath, path);
                if (File.Exists(file))
                {
                    File.Delete(file);
                }
            }
        }

        private static IEnumerable<IMediaLibraryItemInternal> Flatten(IEnumerable<IMediaLibraryItemInternal> items)
        {
            foreach (var item in items ?? Enumerable.Empty<IMediaLibraryItemInternal>())
            {
                yield return item;
                foreach (var child in Flatten(item.Children))
                {
                    yield return child;
                }
            }
        }
    }
}
