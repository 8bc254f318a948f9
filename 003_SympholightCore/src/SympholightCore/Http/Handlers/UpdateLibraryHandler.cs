/*
 * Accepts authenticated POST uploads under "/media" and applies them to the local media library
 * and to shows. A "/xml" post parses a library description into the shared _receivedXml and,
 * inside the synchronization target, builds every node missing locally. Media items whose
 * thumbnail or transcoded files are not yet on disk are parked in _partialChildren instead of
 * being attached, and the response lists ids of items still absent from the library. Later "/file"
 * posts move each file into place and attach a parked item once all its files exist, so the XML
 * must come before its files. "/show" and "/restore" store and load a show file through LoadShow,
 * and "/showLibrary" imports a show into the show library.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Xml.Linq;
using SympholightCore.Backup;
using Torverex.Contracts.Internal.Threading;
using Torverex.Content.MediaLibrary;
using Torverex.Contracts.Content;
using Torverex.Contracts.Internal;
using Torverex.Contracts.Internal.Content;
using SympholightCore.Http.Core;
using SympholightCore.ShowManagement.Persistence;
using log4net;


namespace SympholightCore.Http.Handlers
{
    internal sealed class UpdateLibraryHandler : IHttpRequestHandler
    {
        #region Fields

        private readonly ShowFileManager _showFileManager;
        private readonly MediaManager _mediaManager;

        private readonly ISynchronizationTarget _synchronizationTarget;

        /// <summary>
        /// Items from the latest XML import whose files are still missing. "/file" and "/xml"
        /// requests both read and change this list, so each locks the list itself; every "/xml"
        /// import refills it.
        /// </summary>
        private readonly List<IMediaLibraryItemInternal> _partialChildren = new List<IMediaLibraryItemInternal>();

        /// <summary>
        /// The most recently parsed library XML. "/xml" writes it and UpdateMediaItemsAndLibrary
        /// reads it within the same request, and it is set back to null when an import fails.
        /// </summary>
        private MediaLibraryXml _receivedXml;

        private readonly IPathHelper _pathHelper;
        private readonly IBackupManager _backupManager;

        #endregion

        #region Local Logger

        private readonly ILog _localLogger = LogManager.GetLogger("SympholightEngine", "HttpServer.MediaData");

        #endregion

        #region ctor

        public UpdateLibraryHandler(ShowFileManager showFileManager, MediaManager mediaManager, ISynchronizationTarget synchronizationTarget, IPathHelper pathHelper, IBackupManager backupManager)
        {
            _showFileManager = showFileManager;
            _mediaManager = mediaManager;
            _synchronizationTarget = synchronizationTarget;
            _pathHelper = pathHelper;
            _backupManager = backupManager;
        }

        #endregion

        #region IHttpRequestHandler Members

        public string Key
        {
            get { return @"/media"; }
        }

        /// <summary>
        /// Every route here changes library or show data, so all of them require authentication
        /// whatever the URL.
        /// </summary>
        public bool RequiresAuthentication(HttpServer server, string url)
        {
            return true;
        }

        public void Handle(HttpContext context)
        {
            // Any method other than POST is refused before the path is examined.
            if (context.Request.HttpMethod != HttpMethod.Post)
            {
                context.CloseWithHttpError(HttpStatusCode.BadRequest, "Expected POST");
                return;
            }
            // The path is expected to begin with Key and is unescaped before the prefix is cut;
            // for example "/media/xml" becomes "/xml".
            string resourceKey = Uri.UnescapeDataString(context.Request.Url.AbsolutePath).Remove(0, Key.Length);
            switch (resourceKey)
            {
                case "/file":
                    // The upload is first written to a uniquely named temporary file in the
                    // library root, so concurrent uploads never share a target. It is moved to its
                    // final name only if a parked item claims it.
                    string libraryFile = Path.Combine(_mediaManager.LibraryRootPath, "file_" + Guid.NewGuid().ToString() + ".tmp");

                    string filepath;
                    try
                    {
                        bool writeSuccess;
                        using (var writeStream = new FileStream(libraryFile, FileMode.Create, FileAccess.Write, FileShare.None))
                        {
                            // filepath receives the name the client sent for the file; it decides
                            // where the file would go.
                            writeSuccess = context.GetRequestContent(writeStream, Int64.MaxValue, out filepath);
                        }
                        // The client is answered as soon as the body is stored, before matching,
                        // so an OK reply doesn't mean an item was completed.
                        if (writeSuccess && !string.IsNullOrEmpty(filepath))
                        {
                            context.Response.StatusCode = (int)HttpStatusCode.OK;
                            context.SendAndClose("File successfully added to library", @"text/plain");

                        }
                        else
                        {
                            context.Response.StatusCode = (int)HttpStatusCode.InternalServerError;
                            context.SendAndClose("File sent was not correctly formatted", @"text/plain");
                        }
                        if (!string.IsNullOrEmpty(filepath))
                        {
                            // Path.Combine returns filepath unchanged when it is absolute, so the
                            // containment test below is what keeps the target inside the root.
                            var relativefilepath = Path.Combine(_mediaManager.LibraryRootPath, filepath);
                            // The root is normalized to end in exactly one separator so that a
                            // sibling folder can't pass the prefix test. With root "C:\lib",
                            // "C:\lib\m\t.jpg" passes and "C:\library\t.jpg" fails. The comparison
                            // ignores case.
                            var libraryRoot = Path.GetFullPath(_mediaManager.LibraryRootPath).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
                            bool isInsideLibrary = Path.GetFullPath(relativefilepath).StartsWith(libraryRoot, StringComparison.OrdinalIgnoreCase);
                            // A file already at the target is never overwritten; the temporary
                            // copy is simply deleted below.
                            if (writeSuccess && isInsideLibrary && File.Exists(relativefilepath) == false)
                            {
                                lock (_partialChildren)
                                {
                                    // Each parked item is compared by exact string equality with
                                    // the full target path. This works because
                                    // AssureMediaLibraryItemInternal stored those paths already
                                    // combined with the library root.
                                    for (int item = 0; item < _partialChildren.Count; item++)
                                    {
                                        var actualPartial = _partialChildren[item];
                                        var actualPartialImageItem = actualPartial as IMediaLibraryImageItemInternal;
                                        // The video cast is tested first, so a video item needs
                                        // its frame generator file as well as its thumbnail and
                                        // transcoded file.
                                        var actualPartialVideoItem = actualPartial as IMediaLibraryVideoItemInternal;
                                        bool isComplete = false;
                                        if (actualPartialVideoItem != null)
                                        {
                                            // A path that belongs to another item moves on to the
                                            // next entry.
                                            if (relativefilepath != actualPartialVideoItem.ThumbnailPath && relativefilepath != actualPartialVideoItem.TranscodedFilePath && relativefilepath != actualPartialVideoItem.TranscodedFilePath + @"_framegenerator") { continue; }
                                            if (File.Exists(relativefilepath) == false)
                                            {
                                                // The move happens at most once. After it the
                                                // temporary path is gone, so any later matching
                                                // entry finds the file in place and only re-checks
                                                // completeness.
                                                File.Move(libraryFile, relativefilepath);
                                            }
                                            isComplete = File.Exists(actualPartialVideoItem.ThumbnailPath)
                                                      && File.Exists(actualPartialVideoItem.TranscodedFilePath)
                                                      && File.Exists(actualPartialVideoItem.TranscodedFilePath + @"_framegenerator");

                                        }
                                        else if (actualPartialImageItem != null)
                                        {
                                            if (relativefilepath != actualPartialImageItem.ThumbnailPath && relativefilepath != actualPartialImageItem.TranscodedFilePath) { continue; }
                                            if (File.Exists(relativefilepath) == false)
                                            {
                                                File.Move(libraryFile, relativefilepath);
                                            }
                                            isComplete = File.Exists(actualPartialImageItem.ThumbnailPath)
                                                      && File.Exists(actualPartialImageItem.TranscodedFilePath);
                                        }
                                        // Once every file of the item exists, the item is attached
                                        // under its parent, or at the library root if it has none.
                                        // The library is then saved and listeners notified, all
                                        // inside the synchronization target.
                                        if (isComplete)
                                        {
                                            _synchronizationTarget.ExecuteSynchronized(() =>
                                            {
                                                if (actualPartial.Parent != null)
                                                {
                                                    actualPartial.Parent.AddChild(actualPartial);
                                                }
                                                else
                                                {
                                                    _mediaManager.Library.AddElement(actualPartial);
                                                }
                                                _mediaManager.SaveLibraryToXml();
                                                _mediaManager.FireLibraryChanged(null);
                                            });
                                            // The removal is followed by break, so the loop never
                                            // runs on with shifted indices.
                                            _partialChildren.RemoveAt(item);
                                            break;
                                        }
                                    }
                                }
                            }
                        }

                        // Removes the temporary file when no item claimed it. After a move the
                        // path no longer exists and File.Delete does nothing.
                        File.Delete(libraryFile);

                    }
                    catch (Exception e)
                    {
                        // Errors while deleting are swallowed so that the original exception still
                        // produces the 500 reply.
                        try
                        {
                            File.Delete(libraryFile);
                        }
                        catch (Exception)
                        {
                        }
                        context.Response.StatusCode = (int)HttpStatusCode.InternalServerError;
                        context.SendAndClose("File failed to be added to library: " + e.Message, @"text/plain");
                    }

                    break;
                case "/xml":
                    try
                    {
                        bool importSuccess;
                        // The body is buffered in memory and rewound before parsing, because
                        // writing leaves the stream positioned at its end.
                        using (var ms = new System.IO.MemoryStream())
                        {
                            importSuccess = context.GetRequestContent(ms, Int64.MaxValue, out var _);
                            if (importSuccess)
                            {
                                ms.Seek(0, System.IO.SeekOrigin.Begin);
                                _receivedXml = MediaLibraryXml.FromXml(ms);
                            }
                        }
                        if (importSuccess)
                        {
                            // Taking the list lock before entering the synchronization target
                            // stops a "/file" request from attaching parked items while the list
                            // is being rebuilt.
                            lock (_partialChildren)
                            {
                                _synchronizationTarget.ExecuteSynchronized(UpdateMediaItemsAndLibrary);
                            }
                            context.Response.StatusCode = (int)HttpStatusCode.OK;
                            // The reply lists, one per line, ids of media items in the XML that
                            // FindById still can't find, such as those parked for missing files.
                            // An empty body means none are missing.
                            IMediaLibraryImageItemInternal[] mediaItems = MediaManager.GetMediaItems(_receivedXml);
                            var items = new StringBuilder();
                            for (int item = 0; item < mediaItems.Length; item++)
                            {
                                if (_mediaManager.FindById(mediaItems[item].Id) == null)
                                {
                                    items.AppendLine(mediaItems[item].Id.ToString());
                                }
                            }

                            context.SendAndClose(items.ToString(), @"text/plain");
                        }
                        else
                        {
                            context.Response.StatusCode = (int)HttpStatusCode.InternalServerError;
                            context.SendAndClose("Xml sent did not use the correct format", @"text/plain");
                        }
                    }
                    catch (Exception e)
                    {
                        // Clearing the field means it holds no partly processed import after a
                        // failure.
                        _receivedXml = null;
                        context.Response.StatusCode = (int)HttpStatusCode.InternalServerError;
                        context.SendAndClose("Xml failed to be added to library: " + e.Message, @"text/plain");
                    }

                    break;
                case "/restore":
                case "/show":
                    // Both routes share LoadShow, and only "/restore" can send the file to the
                    // backup folder. The uploaded file path output is discarded.
                    bool isRestoreAvailable = resourceKey.Equals("/restore");
                    string message = LoadShow(context, _pathHelper, _backupManager, _synchronizationTarget, _showFileManager, isRestoreAvailable, out int code, out _, _localLogger);

                    // LoadShow sets the status itself only on some paths. Assigning code here
                    // makes the returned code the final status in every case.
                    context.Response.StatusCode = code;
                    context.SendAndClose(message, @"text/plain");

                    break;
                case "/showLibrary":

                    try
                    {
                        using (var ms = new MemoryStream())
                        {
                            bool importSuccess = context.GetRequestContent(ms, Int64.MaxValue, out string filename);

                            if (importSuccess)
                            {
                                ms.Seek(0, SeekOrigin.Begin);
                                // The import runs inside the synchronization target so that it
                                // doesn't interleave with other library changes.
                                _synchronizationTarget.ExecuteSynchronized(() => _showFileManager.LibraryManager.ImportFromStream(ms));
                                context.Response.StatusCode = (int)HttpStatusCode.OK;
                                context.SendAndClose("Show successfully added to library", @"text/plain");
                            }
                            else
                            {
                                context.Response.StatusCode = (int)HttpStatusCode.InternalServerError;
                                context.SendAndClose("Show sent was not correctly formatted", @"text/plain");
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        context.Response.StatusCode = (int)HttpStatusCode.InternalServerError;
                        context.SendAndClose("Show failed to be added to library " + e.Message, @"text/plain");
                    }

                    break;
                default:
                    // Any other sub-path under "/media" gets 404 with no message.
                    context.CloseWithHttpError(HttpStatusCode.NotFound, null);
                    break;
            }
        }

        /// <summary>
        /// Buffers the body, picks a target folder and file name, empties that folder, writes the
        /// show there and, when this unit may load shows, loads it. code starts at 500 and becomes
        /// 200 once the file is written. The returned string is the reply text, and any exception
        /// is caught and returned as a message.
        /// </summary>
        internal static string LoadShow(HttpContext context, IPathHelper _pathHelper, IBackupManager _backupManager, ISynchronizationTarget _synchronizationTarget,
                                      ShowFileManager _showFileManager, bool _isRestoreAvailable, out int code, out string filepath, ILog _localLogger = null)
        {
            code = (int)HttpStatusCode.InternalServerError;
            filepath = null;
            try
            {
                using (var ms = new MemoryStream())
                {
                    if (!context.GetRequestContent(ms, Int64.MaxValue, out filepath))
                    {
                        return "File send was not correctly formatted";
                    }
                    string directory;
                    string name;
                    // Ordinary loads, and restores on a core platform, go to the shows folder
                    // under the client's file name with its directory parts removed
                    // (Paths.DefaultShow when no name was sent). Other restores go to the backup
                    // folder as BackupManager.BackupShowName plus the uploaded extension, so
                    // "a.xyz" becomes that name followed by ".xyz".
                    if (!_isRestoreAvailable || _backupManager.IsCorePlatform)
                    {
                        if (string.IsNullOrEmpty(filepath))
                        {
                            filepath = Paths.DefaultShow;
                        }
                        directory = _pathHelper.GetPath(RootPathKind.ProgramData, VersionedPath.CommonParameters, Paths.Shows);
                        name = Path.GetFileName(filepath);
                    }
                    else
                    {
                        directory = BackupManager.BuildBackupFolderPath(_pathHelper, _backupManager.IsCorePlatform);
                        name = BackupManager.BackupShowName + Path.GetExtension(filepath);
                    }
                    // Every file directly inside the target folder is deleted before writing,
                    // while subfolders stay. A failed deletion stops the loop, is logged, and the
                    // write still goes ahead.
                    if (Directory.Exists(directory))
                    {
                        try
                        {
                            var backupDirectory = new DirectoryInfo(directory);
                            foreach (FileInfo fileToDelete in backupDirectory.GetFiles())
                            {
                                _localLogger?.Info($"Deleting Old Backup Shows {fileToDelete.FullName}");
                                fileToDelete.Delete();
                            }
                        }
                        catch (Exception e)
                        {
                            _localLogger?.Error($"Error deleting backup folder {directory}({e.Message})");
                        }
                    }
                    else
                    {
                        Directory.CreateDirectory(directory);
                    }

                    ms.Seek(0, SeekOrigin.Begin);

                    string showPath = Path.Combine(directory, name);

                    // FileMode.Create truncates an existing file of the same name, which matters
                    // if a deletion above failed.
                    var stream = new FileStream(showPath, FileMode.Create, FileAccess.ReadWrite);
                 
                    ms.CopyTo(stream);
                    stream.Close();
                    _localLogger?.Info($"New Show File Copied to {showPath}");

                    // From here on the result is success unless the load below reports otherwise.
                    code = (int)HttpStatusCode.OK;
                    string response = "Show successfully loaded.\n\rIf this is not what you intended, please make sure to restore the backup on this Sympholight";

                    // Only a unit with backups disabled, or one acting as master, loads the show.
                    // Otherwise the file is only stored and the default OK message is returned.
                    if (!_backupManager.Enabled || _backupManager.IsMaster)
                    {
                        // Starts as a failure value, so failure is reported unless LoadFromFile
                        // assigns a result.
                        LoadShowResult result = LoadShowResult.InvalidContent;
                        ms.Seek(0, SeekOrigin.Begin);
                        // The show is loaded from showPath on disk, inside the synchronization
                        // target.
                        _synchronizationTarget.ExecuteSynchronized(() => result = _showFileManager.LoadFromFile(showPath));
                        switch (result)
                        {
                            // Each case other than Success sets both the response status and code
                            // to 500, with a reason that names the client's file path.
                            case LoadShowResult.Success:
                                context.Response.StatusCode = (int)HttpStatusCode.OK;
                                response = "Show successfully loaded from \"" + filepath + "\".";
                                break;
                            case LoadShowResult.InvalidContent:

                                context.Response.StatusCode = (int)HttpStatusCode.InternalServerError;
                                code = (int)HttpStatusCode.InternalServerError;
                                response = "Loading of content from \"" + filepath + "\" failed, because the file is corrupt or not a Sympholight show file.";
                                break;
                            case LoadShowResult.IncompatibleContent:

                                context.Response.StatusCode = (int)HttpStatusCode.InternalServerError;
                                code = (int)HttpStatusCode.InternalServerError;
                                response = "Loading of content from \"" + filepath + "\" failed, because the content doesn't fit to the current cluster configuration.";
                                break;
                            case LoadShowResult.ModelVersionMismatch:

                                context.Response.StatusCode = (int)HttpStatusCode.InternalServerError;
                                code = (int)HttpStatusCode.InternalServerError;
                                response = "Loading of content from \"" + filepath + "\" failed, because the Sympholight data model version doesn't match.";
                                break;
                            case LoadShowResult.ShowVersionMismatch:

                                context.Response.StatusCode = (int)HttpStatusCode.InternalServerError;
                                code = (int)HttpStatusCode.InternalServerError;
                                response = "Loading of content from \"" + filepath + "\" failed, because the show version doesn't match. Consider using the migration tool.";
                                break;
                            case LoadShowResult.UserCancel:

                                context.Response.StatusCode = (int)HttpStatusCode.InternalServerError;
                                code = (int)HttpStatusCode.InternalServerError;
                                response = "Loading of content from \"" + filepath + "\" was cancelled.";
                                break;
                            default:

                                context.Response.StatusCode = (int)HttpStatusCode.InternalServerError;
                                code = (int)HttpStatusCode.InternalServerError;
                                response = "Loading of content from \"" + filepath + "\" failed with an unknown error.";
                                break;
                        }
                    }
                    return response;
                }
            }
            catch (Exception e)
            {
                return "Show failed to be added to library: " + e.Message;
            }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Returns true only when the item and all its children, recursively, could be found or
        /// created locally. The first failure ends the walk, so later siblings are not processed.
        /// </summary>
        private bool ExistsMediaLibraryItemInternal(IMediaLibraryItemInternal item)
        {
            if (AssureMediaLibraryItemInternal(item) == null)
            {
                return false;
            }

            if (item.Children != null)
            {
                for (int i = 0; i < item.Children.Count(); i++)
                {
                    if (ExistsMediaLibraryItemInternal(item.Children.ElementAt(i)) == false)
                    {
                        return false;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Finds or creates the local counterpart of a received node. The parent is resolved first
        /// by recursion, so ancestors exist before their children. The node is looked up among the
        /// parent's children, or the library root, first by Id and then by RepresentsSameNode. Only
        /// when neither matches is a copy built: it is attached at once if its files are present
        /// and parked otherwise. A media item that can't be copied as a video or image item returns
        /// null.
        /// </summary>
        private IMediaLibraryItemInternal AssureMediaLibraryItemInternal(IMediaLibraryItemInternal e)
        {
            IMediaLibraryItemInternal parent = null;
            if (e.Parent != null)
            {
                parent = AssureMediaLibraryItemInternal(e.Parent);
            }
            // Top-level nodes have a null Parent, set by UpdateMediaItemsAndLibrary, so they are
            // looked up among the library's root elements.
            var source = parent != null ? parent.Children : _mediaManager.Library.Elements;
            var found = source.FirstOrDefault(x => x.Id == e.Id);
            if (found != null)
            {
                return found;
            }

            foreach (var entry in source)
            {
                if (entry.RepresentsSameNode(e))
                {
                    return entry;
                }
            }

            IMediaLibraryImageItemInternal imageItem = e as IMediaLibraryImageItemInternal;

            // The checks use paths relative to the library root. A missing thumbnail, transcoded
            // file or, for video, frame generator file marks the item as partial.
            bool isPartialImage = false;
            if (imageItem != null)
            {
                if (File.Exists(Path.Combine(_mediaManager.LibraryRootPath, imageItem.ThumbnailPath)) == false)
                {
                    isPartialImage = true;
                }
                if (File.Exists(Path.Combine(_mediaManager.LibraryRootPath, imageItem.TranscodedFilePath)) == false)
                {
                    isPartialImage = true;
                }
                if (e is IMediaLibraryVideoItemInternal videoItem)
                {
                    if (File.Exists(Path.Combine(_mediaManager.LibraryRootPath, imageItem.TranscodedFilePath + @"_framegenerator")) == false)
                    {
                        isPartialImage = true;
                    }
                }
            }
            if (e.Category == MediaFileType.Video)
            {
                var vitem = e as IMediaLibraryVideoItemInternal;
                if (vitem != null)
                {
                    // The copy stores thumbnail and transcoded paths already combined with the
                    // library root, which is the form "/file" compares uploads against.
                    found = new MediaLibraryVideoItem
                    {
                        ItemType = MediaTopologyType.MediaItem,
                        Category = vitem.Category,
                        DisplayName = vitem.DisplayName,
                        Id = vitem.Id,
                        Children = new List<IMediaLibraryItemInternal>(),
                        Hash = vitem.Hash,
                        Width = vitem.Width,
                        Height = vitem.Height,
                        OriginalFilePath = vitem.OriginalFilePath,
                        ThumbnailPath = Path.Combine(_mediaManager.LibraryRootPath, vitem.ThumbnailPath),
                        TranscodedFilePath = Path.Combine(_mediaManager.LibraryRootPath, vitem.TranscodedFilePath),
                        EncodedWidth = vitem.EncodedWidth,
                        EncodedHeight = vitem.EncodedHeight,
                        Framerate = vitem.Framerate,
                        Duration = vitem.Duration
                    };
                }
            }
            if (e.Category == MediaFileType.Image)
            {
                var iitem = e as IMediaLibraryImageItemInternal;
                if (iitem != null)
                {
                    found = new MediaLibraryImageItem
                    {
                        ItemType = MediaTopologyType.MediaItem,
                        Category = iitem.Category,
                        DisplayName = iitem.DisplayName,
                        Id = iitem.Id,
                        Children = new List<IMediaLibraryItemInternal>(),
                        Hash = iitem.Hash,
                        Width = iitem.Width,
                        Height = iitem.Height,
                        OriginalFilePath = iitem.OriginalFilePath,
                        ThumbnailPath = Path.Combine(_mediaManager.LibraryRootPath, iitem.ThumbnailPath),
                        TranscodedFilePath = Path.Combine(_mediaManager.LibraryRootPath, iitem.TranscodedFilePath)
                    };
                }
            }
            // Non-media nodes are copied as plain items with no files. This test runs last, so it
            // replaces any media copy made above for such a node.
            if (e.ItemType != MediaTopologyType.MediaItem)
            {
                found = new MediaLibraryItem
                {
                    ItemType = e.ItemType,
                    Category = e.Category,
                    DisplayName = e.DisplayName,
                    Id = e.Id,
                    Children = new List<IMediaLibraryItemInternal>()
                };
            }

            if (found != null)
            {
                // Parent is set even on parked items so that "/file" can later attach them under
                // the right node.
                found.Parent = parent;
                if (isPartialImage == false)
                {
                    if (found.Parent != null)
                    {
                        found.Parent.AddChild(found);
                    }
                    else
                    {
                        _mediaManager.Library.AddElement(found);
                    }
                }
                else
                {
                    // A parked item is still returned, so ExistsMediaLibraryItemInternal counts it
                    // as existing and goes on with its children.
                    _partialChildren.Add(found);
                }
                return found;
            }

            return null;
        }

        /// <summary>
        /// Called inside the synchronization target while the caller holds the list lock.
        /// </summary>
        private void UpdateMediaItemsAndLibrary()
        {
            //Fix Assets Parent Retation
            foreach (var mediaLibraryElement in _receivedXml.Elements)
            {
                // Top-level nodes get no parent, so AssureMediaLibraryItemInternal searches the
                // library root for them. FixParentChildRelation then runs on each of these
                // subtrees.
                mediaLibraryElement.Parent = null;
                MediaManager.FixParentChildRelation(mediaLibraryElement);
            }

            // Items parked by an earlier import are dropped, so their files can no longer complete
            // them.
            _partialChildren.Clear();
            // The boolean result is ignored; a node that fails only stops the processing of its
            // own subtree.
            foreach (var mediaLibraryElement in _receivedXml.Elements)
            {
                //This will add any missing node
                ExistsMediaLibraryItemInternal(mediaLibraryElement);
            }

            // Saves and notifies once after all nodes are processed, even if nothing was added.
            _mediaManager.SaveLibraryToXml();
            _mediaManager.FireLibraryChanged(null);
        }


        #endregion
    }
}
