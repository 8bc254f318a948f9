/*
 * Accepts authenticated POST uploads and picks an action from the path text left after the
 * handler's key: one media file, an imported media-library XML, a show file with or without backup
 * placement, or a library stream for the show file manager. Import and file upload work together
 * through pendingItems: an import adds at once every item whose thumbnail and transcoded files
 * already exist under the library root and parks the rest, and later file uploads move each file
 * into place and attach a parked item once all its files exist. Every library change runs through
 * the synchronization target and is followed by a save and a change event.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.IO;
using log4net;
using Torverex.Contracts;
using Torverex.Contracts.Content;
using Torverex.Contracts.Internal;
using Torverex.Contracts.Internal.Content;
using Torverex.Contracts.Internal.ShowManagement;
using Torverex.Contracts.Internal.Threading;
using Torverex.Content.MediaLibrary;
using SympholightCore.Http.Core;
using System.Linq;
using Torverex.Contracts.Internal.ShowManagement.Persistence;
using System.Text;
using System.Diagnostics;
using SympholightCore.Backup;

namespace SympholightCore.Http
{
    /// <summary>
    /// Handles file uploads
    /// </summary>
    internal sealed class UploadRequestHandler : SympholightCore.Http.Core.IHttpRequestHandler
    {
        #region Fields

        private readonly Torverex.Contracts.Internal.ShowManagement.Persistence.IShowFileManager showFileManager;

        private readonly MediaManager mediaManager;

        /// <summary>
        /// Items from the last import whose media files were not all on disk yet; each holds
        /// absolute paths under LibraryRootPath and its intended parent, but is not in the library
        /// until the upload branch sees every file. Both branches that touch it hold a lock on the
        /// list itself.
        /// </summary>
        private readonly List<Torverex.Contracts.Internal.Content.IMediaLibraryItemInternal> pendingItems = new List<Torverex.Contracts.Internal.Content.IMediaLibraryItemInternal>();

        private readonly ILog log = LogManager.GetLogger(WSW.P(5918), WSW.P(313425));

        private readonly Torverex.Contracts.Internal.Threading.ISynchronizationTarget synchronizationTarget;

        /// <summary>
        /// Set by the most recent import request and read afterwards to build its reply; reset to
        /// null when an import fails.
        /// </summary>
        private MediaLibraryXml importedLibrary;

        private readonly IPathHelper pathHelper;

        private readonly SympholightCore.Backup.IBackupManager backupManager;

        #endregion
        #region Constructors & Destructor

        public UploadRequestHandler(Torverex.Contracts.Internal.ShowManagement.Persistence.IShowFileManager showFileManager, MediaManager libraryManager, Torverex.Contracts.Internal.Threading.ISynchronizationTarget synchronizationTarget, Torverex.Contracts.Internal.IPathHelper pathHelper, SympholightCore.Backup.IBackupManager backupManager)
        {
            this.showFileManager = showFileManager;
            this.mediaManager = libraryManager;
            this.synchronizationTarget = synchronizationTarget;
            this.pathHelper = pathHelper;
            this.backupManager = backupManager;
        }

        #endregion
        #region IHttpRequestHandler members

        public string Key
        {
            get { return WSW.P(311201); }
        }

        /// <summary>
        /// Every path handled here needs authentication, whatever the url.
        /// </summary>
        public bool RequiresAuthentication(HttpServer server, string url)
        {
            return true;
        }

        public void Handle(HttpContext context)
        {
            // Only POST carries an upload body; any other method gets 400 before the path is read.
            if (context.Request.HttpMethod != HttpMethod.Post)
            {
                context.CloseWithHttpError(HttpStatusCode.BadRequest, WSW.P(311226));
                return;
            }

            // The path must begin with Key: its first Key.Length characters are cut off, so with a
            // Key of length 5 and an unescaped path of length 12, item is the last 7 characters. A
            // path shorter than Key makes Remove throw.
            string item = Uri.UnescapeDataString(context.Request.Url.AbsolutePath).Remove(0, Key.Length);

            if (item == WSW.P(311323))
            {
                #region Upload file

                // The body first lands in a temp file with a GUID in its name inside the library
                // root, so concurrent uploads never write the same file.
                string tempPath = Path.Combine(mediaManager.LibraryRootPath, WSW.P(311379) + Guid.NewGuid().ToString() + WSW.P(311394));

                try
                {
                    bool headerIsParsed;
                    string requestedFilePath;

                    using (FileStream fileStream = new FileStream(tempPath, FileMode.Create, FileAccess.Write, FileShare.None))
                    {
                        // The target path, relative to the library root, comes back through the
                        // out parameter along with the body; the return value tells whether the
                        // request header could be parsed.
                        headerIsParsed = context.GetRequestContent(fileStream, long.MaxValue, out requestedFilePath);
                    }

                    // The reply goes out before the file is placed, so 200 only means a header and
                    // a target path arrived, not that the file matched a pending item.
                    if (headerIsParsed && !string.IsNullOrEmpty(requestedFilePath))
                    {
                        context.Response.StatusCode = 200;
                        context.SendAndClose(WSW.P(311403), WSW.P(302131));
                    }
                    else
                    {
                        context.Response.StatusCode = 500;
                        context.SendAndClose(WSW.P(311488), WSW.P(302131));
                    }

                    if (!string.IsNullOrEmpty(requestedFilePath))
                    {
                        string finalPath = Path.Combine(mediaManager.LibraryRootPath, requestedFilePath);
                        // The file is kept only if the header parsed, the combined path stays
                        // inside the library root and nothing exists there yet; otherwise it falls
                        // through to the delete below, so an existing file is never overwritten.
                        if (headerIsParsed && IsPathInsideFolder(mediaManager.LibraryRootPath, finalPath) && !File.Exists(finalPath))
                        {
                            lock (pendingItems)
                            {
                                // Pending items hold absolute paths built from LibraryRootPath in
                                // FindOrCreateItem, so they compare directly with finalPath built
                                // from the same root. Every pending item naming this path is
                                // checked until one becomes complete.
                                for (int x = 0; x < pendingItems.Count; x++)
                                {
                                    Torverex.Contracts.Internal.Content.IMediaLibraryItemInternal pendingItem = pendingItems[x];
                                    Torverex.Contracts.Internal.Content.IMediaLibraryImageItemInternal imageItem = pendingItem as Torverex.Contracts.Internal.Content.IMediaLibraryImageItemInternal;
                                    Torverex.Contracts.Internal.Content.IMediaLibraryVideoItemInternal videoItem = pendingItem as Torverex.Contracts.Internal.Content.IMediaLibraryVideoItemInternal;
                                    bool isProcessed = false;

                                    if (videoItem != null)
                                    {
                                        // A video needs three files: thumbnail, transcoded file,
                                        // and a companion file whose path is the transcoded path
                                        // plus a fixed suffix; a file naming none of them skips
                                        // this item.
                                        if (!finalPath.Equals(videoItem.ThumbnailPath ) && !finalPath.Equals(videoItem.TranscodedFilePath ) && !finalPath.Equals(videoItem.TranscodedFilePath  + WSW.P(138907)))
                                            continue;

                                        // After the first move, later items naming the same path
                                        // find the file already there and only re-check their own
                                        // completeness.
                                        if (!File.Exists(finalPath))
                                            File.Move(tempPath, finalPath);
                                        // Complete only when all three files exist; with thumbnail
                                        // and transcoded file uploaded but not the companion file,
                                        // the item stays pending.
                                        isProcessed = File.Exists(videoItem.ThumbnailPath ) && File.Exists(videoItem.TranscodedFilePath ) && File.Exists(videoItem.TranscodedFilePath  + WSW.P(138907));
                                    }
                                    else if (imageItem != null)
                                    {
                                        if (!finalPath.Equals(imageItem.ThumbnailPath) && !finalPath.Equals(imageItem.TranscodedFilePath))
                                            continue;

                                        if (!File.Exists(finalPath))
                                            File.Move(tempPath, finalPath);
                                        isProcessed = File.Exists(imageItem.ThumbnailPath) && File.Exists(imageItem.TranscodedFilePath);
                                    }

                                    if (isProcessed)
                                    {
                                        // The item goes under the parent set during import, or to
                                        // the top level when it has none, on the synchronization
                                        // target; saving and the change event follow in the same
                                        // call.
                                        synchronizationTarget.ExecuteSynchronized(delegate()
                                        {
                                            if (pendingItem.Parent != null)
                                                pendingItem.Parent.AddChild(pendingItem);
                                            else
                                                mediaManager.Library.AddElement(pendingItem);
                                            mediaManager.SaveLibraryToXml();
                                            mediaManager.FireLibraryChanged(null);
                                        });
                                        // Removing inside the for loop only works because the loop
                                        // breaks right after, so at most one item is completed per
                                        // uploaded file.
                                        pendingItems.RemoveAt(x);
                                        break;
                                    }
                                }
                            }
                        }
                    }

                    // After a move the temp path no longer exists and File.Delete does nothing;
                    // otherwise this discards an upload that was rejected or matched no pending
                    // item.
                    File.Delete(tempPath);
                }
                catch (Exception iofex)
                {
                    // Best-effort cleanup; a failure here must not replace the original error sent
                    // below.
                    try
                    {
                        File.Delete(tempPath);
                    }
                    catch (Exception)
                    {
                    }

                    context.Response.StatusCode = 500;
                    context.SendAndClose(WSW.P(311543) + iofex.Message, WSW.P(302131));
                }

                #endregion
            }
            else if (item == WSW.P(1446))
            {
                #region Import new media library

                try
                {
                    bool headerIsParsed;
                    using (MemoryStream ms = new MemoryStream())
                    {
                        string path;
                        // The whole XML body is buffered in memory and rewound before parsing.
                        headerIsParsed = context.GetRequestContent(ms, long.MaxValue, out path);

                        if (headerIsParsed)
                        {
                            ms.Seek(0, SeekOrigin.Begin);
                            importedLibrary = MediaLibraryXml.FromXml(ms);
                        }
                    }

                    if (headerIsParsed)
                    {
                        // The lock keeps concurrent file uploads from scanning pendingItems while
                        // it is cleared and refilled.
                        lock (pendingItems)
                        {
                            synchronizationTarget.ExecuteSynchronized(() =>
                                                     {
                                                         // Top-level elements get their Parent cleared and
                                                         // the links below them rebuilt, so FindOrCreateItem,
                                                         // which walks Parent upward, stops at the top level
                                                         // for these and reaches nested nodes through their
                                                         // real ancestors.
                                                         foreach (Torverex.Contracts.Internal.Content.IMediaLibraryItemInternal element in importedLibrary.Elements)
                                                         {
                                                             element.Parent = null;
                                                             MediaManager.FixParentChildRelation(element);
                                                         }

                                                         // Items parked by an earlier import are dropped; a
                                                         // file for one of them that arrives later matches
                                                         // nothing and is deleted.
                                                         pendingItems.Clear();
                                                         // Each tree is merged into the live library; media
                                                         // items with a missing file go to pendingItems
                                                         // instead.
                                                         foreach (Torverex.Contracts.Internal.Content.IMediaLibraryItemInternal element in importedLibrary.Elements)
                                                         {
                                                             this.AddToLibrary(element);
                                                         }

                                                         mediaManager.SaveLibraryToXml();
                                                         mediaManager.FireLibraryChanged(null);
                                                     });
                        };

                        context.Response.StatusCode = 200;

                        // The reply lists, one per line, the Id of each imported media item that
                        // FindById cannot find in the library, which includes the items still
                        // waiting for files.
                        Torverex.Contracts.Internal.Content.IMediaLibraryImageItemInternal[] items = MediaManager.GetMediaItems(importedLibrary);
                        StringBuilder resultString = new StringBuilder();

                        for (int x = 0; x < items.Length; x++)
                        {
                            if (mediaManager.FindById(items[x].Id) == null)
                            {
                                resultString.AppendLine(items[x].Id.ToString());
                            }
                        }

                        context.SendAndClose(resultString.ToString(), WSW.P(302131));
                        return;
                    }
                    else
                    {
                        context.Response.StatusCode = 500;
                        context.SendAndClose(WSW.P(311600), WSW.P(302131));
                    }
                }
                catch (Exception e)
                {
                    // The stored import is cleared so a failed parse or merge is not reused.
                    importedLibrary = null;
                    context.Response.StatusCode = 500;
                    context.SendAndClose(WSW.P(311661) + e.Message, WSW.P(302131));
                }

                #endregion
            }
            else if (item == WSW.P(139492) || item == WSW.P(139513))
            {
                // Both keys upload a show; only the first asks for backup placement, and
                // UploadShow still uses normal placement on the core platform.
                bool performBackup = item.Equals(WSW.P(139492));
                // The requested path returned through the last out parameter is not used here; the
                // status code comes back through xd.
                string responseText = UploadShow(context, pathHelper, backupManager, synchronizationTarget, showFileManager, performBackup, out int xd, out string res, log);
                context.Response.StatusCode = xd;
                context.SendAndClose(responseText, WSW.P(311724));
            }
            else if (item == WSW.P(311342))
            {
                #region Upload new media library

                try
                {
                    using (MemoryStream ms = new MemoryStream())
                    {
                        bool headerIsParsed;
                        string path;
                        headerIsParsed = context.GetRequestContent(ms, long.MaxValue, out path);

                        if (headerIsParsed)
                        {
                            ms.Seek(0, SeekOrigin.Begin);
                            // The import runs on the synchronization target like every other
                            // library change here; the reply body is empty in both outcomes, so
                            // only the status tells success.
                            synchronizationTarget.ExecuteSynchronized(() =>
                            {
                                this.showFileManager.LibraryManager.ImportFromStream(ms);
                            });
                            context.Response.StatusCode = 200;
                            context.SendAndClose(string.Empty, WSW.P(302131));
                        }
                        else
                        {
                            context.Response.StatusCode = 500;
                            context.SendAndClose(string.Empty, WSW.P(302131));
                        }
                    }
                }
                catch (Exception iex)
                {
                    context.Response.StatusCode = 500;
                    context.SendAndClose(WSW.P(311747) + iex.Message, WSW.P(302131));
                }

                #endregion
            }
            else
            {
                // Unknown sub-paths end in 404 with no message.
                context.CloseWithHttpError(HttpStatusCode.NotFound, null);
            }
        }

        #endregion



        /// <summary>
        /// Stores an uploaded show body on disk and, unless this node is a synchronized non-master,
        /// loads it through the show file manager. Returns the reply text, reports the status
        /// through httpResponseCode and the name read from the request through requestedFilePath;
        /// log is optional, so every log call checks for null.
        /// </summary>
        internal static string UploadShow(HttpContext context, IPathHelper pathHelper, IBackupManager backupManager, ISynchronizationTarget synchronizationTarget, Torverex.Contracts.Internal.ShowManagement.Persistence.IShowFileManager showFileManager,
            bool performBackup, out int httpResponseCode, out string requestedFilePath, ILog log = null)
        {
            // 500 is the default, so every early return reports failure; only a written file
            // raises it to 200.
            httpResponseCode = 500;
            requestedFilePath = null;

            try
            {
                LoadShowResult loadResult;

                using (MemoryStream ms = new MemoryStream())
                {
                    if (!context.GetRequestContent(ms, long.MaxValue, out requestedFilePath))
                    {
                        // Without a parseable header nothing is written and the status stays 500.
                        return WSW.P(311824);
                    }

                    string backupPath;
                    string filename;
                    // Normal placement keeps the requested name (or a fixed default when empty) in
                    // a versioned user-data folder; a backup on a non-core platform keeps only the
                    // extension and uses BackupShowName in the backup folder, so a request for
                    // "show1.abc" is stored as BackupShowName plus ".abc".
                    if (!performBackup || backupManager.IsCorePlatform)
                    {
                        if (string.IsNullOrEmpty(requestedFilePath))
                        {
                            requestedFilePath = WSW.P(1501);
                        }

                        backupPath = pathHelper.GetPath(RootPathKind.UserDataCommon, Torverex.Contracts.Internal.VersionedPath.Yes, WSW.P(151742));
                        filename = requestedFilePath;
                    }
                    else
                    {
                        backupPath = BackupManager.BuildBackupFolderPath(pathHelper, backupManager.IsCorePlatform);
                        string extension = Path.GetExtension(requestedFilePath);
                        filename = BackupManager.BackupShowName + extension;
                    }

                    // Rejects names such as "../x" that resolve outside the chosen folder, before
                    // any file there is deleted.
                    if (!IsPathInsideFolder(backupPath, Path.Combine(backupPath, filename)))
                    {
                        throw new ArgumentException("Invalid file name.");
                    }

                    // The target folder is emptied of files (subfolders stay), so only the new
                    // show remains; a deletion error is logged, ends the remaining deletions, and
                    // does not stop the upload.
                    if (Directory.Exists(backupPath))
                    {
                        try
                        {
                            DirectoryInfo directory = new DirectoryInfo(backupPath);
                            foreach (FileInfo file in directory.GetFiles())
                            {
                                if (log != null)
                                {
                                    log.Info(WSW.P(311937) + file.FullName);
                                }
                                file.Delete();
                            }
                        }
                        catch (Exception ex)
                        {
                            if (log != null)
                            {
                                log.Error(WSW.P(311968) + backupPath + WSW.P(312031) + ex.Message);
                            }
                        }
                    }
                    else
                    {
                        Directory.CreateDirectory(backupPath);
                    }

                    ms.Seek(0, SeekOrigin.Begin);
                    string finalShowPath = Path.Combine(backupPath, filename);
                    FileStream fileStream = new FileStream(finalShowPath, FileMode.Create, FileAccess.ReadWrite);
                    ms.CopyTo(fileStream);
                    fileStream.Close();

                    if (log != null)
                    {
                        log.Info(WSW.P(312036) + finalShowPath);
                    }
                    // 200 means the file was written; a failed load below lowers it to 500 again.
                    httpResponseCode = 200;

                    #region Activate show file

                    String uploadResponseTemplatePart = WSW.P(312085);
                    // On a node that is synchronized but not master, the file is only stored, not
                    // loaded, and the reply is the default text with status 200.
                    bool isSynchronizedSlave = synchronizationTarget.Enabled && (!synchronizationTarget.IsMaster);

                    if (!isSynchronizedSlave)
                    {
                        // Preset so that, if the synchronized call leaves it unchanged, the
                        // outcome counts as an exception failure.
                        loadResult = LoadShowResult.FailureDueToException;
                        ms.Seek(0, SeekOrigin.Begin);

                        synchronizationTarget.ExecuteSynchronized(() =>
                        {
                            loadResult = showFileManager.LoadFromFile(finalShowPath);
                        });

                        // Each failure sets both the live response status and httpResponseCode to
                        // 500 and puts the requested name into a result-specific message; unlisted
                        // results take the default failure text.
                        switch (loadResult)
                        {
                            case LoadShowResult.Success:
                                context.Response.StatusCode = 200;
                                uploadResponseTemplatePart = WSW.P(312146) + requestedFilePath + WSW.P(312173);
                                break;
                            case LoadShowResult.FailureDueToException:
                                context.Response.StatusCode = 500;
                                httpResponseCode = 500;
                                uploadResponseTemplatePart = WSW.P(312264) + requestedFilePath + WSW.P(312329);
                                break;
                            case LoadShowResult.ShowNotLicensed:
                                context.Response.StatusCode = 500;
                                httpResponseCode = 500;
                                uploadResponseTemplatePart = WSW.P(312509) + requestedFilePath + WSW.P(312566);
                                break;
                            case LoadShowResult.InvalidShowFormatVersion:
                                context.Response.StatusCode = 500;
                                httpResponseCode = 500;
                                uploadResponseTemplatePart = WSW.P(312264) + requestedFilePath + WSW.P(312776);
                                break;
                            case LoadShowResult.InvalidShow:
                                context.Response.StatusCode = 500;
                                httpResponseCode = 500;
                                uploadResponseTemplatePart = WSW.P(312264) + requestedFilePath + WSW.P(312980);
                                break;
                            case LoadShowResult.MissingMediaFiled:
                                context.Response.StatusCode = 500;
                                httpResponseCode = 500;
                                uploadResponseTemplatePart = WSW.P(313107) + requestedFilePath + WSW.P(7587);
                                break;
                            default:
                                context.Response.StatusCode = 500;
                                httpResponseCode = 500;
                                uploadResponseTemplatePart = WSW.P(312264) + requestedFilePath + WSW.P(313186);
                                break;
                        }
                    }

                    #endregion

                    return uploadResponseTemplatePart;
                }
            }
            catch (Exception e)
            {
                // Any exception, including the invalid-name check, returns a message with the
                // exception text; httpResponseCode keeps its last value, 500 before the file was
                // written.
                return WSW.P(313352) + e.Message;
            }
        }

        /// <summary>
        /// Resolves both paths to full form and checks that the target starts with the root plus a
        /// separator. The separator stops a sibling such as "/lib2/a" passing for root "/lib", and
        /// ".." is resolved, so "/lib/../etc/x" becomes "/etc/x" and fails. Case is ignored, and an
        /// empty base means the current directory.
        /// </summary>
        private static bool IsPathInsideFolder(string basePath, string combinedPath)
        {
            string root = Path.GetFullPath(string.IsNullOrEmpty(basePath) ? "." : basePath);
            if (!root.EndsWith(Path.DirectorySeparatorChar.ToString()))
            {
                root += Path.DirectorySeparatorChar;
            }

            string target = Path.GetFullPath(combinedPath);
            return target.StartsWith(root, StringComparison.OrdinalIgnoreCase);
        }

        #region Media library manipulation


        /// <summary>
        /// Process a single child element.
        /// </summary>
        /// <param name="child"></param>
        private bool AddToLibrary(IMediaLibraryItemInternal child)
        {
            // Process parent.
            if (FindOrCreateItem(child) == null)
            {
                // A node that cannot be found or built stops its remaining siblings and every
                // level above; the import loop ignores the result and goes on with the next
                // top-level element.
                return false;
            }
            
            // Process child nodes.
            if (child.Children == null)
            {
                return true;
            }
            
            // Children are visited depth-first by index, each resolving its own parent chain again
            // through FindOrCreateItem.
            for (int x = 0; x < child.Children.Count(); x++)
            {
                if (!this.AddToLibrary(child.Children.ElementAt(x)))
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Returns the live library node matching element, creating it when absent. The parent
        /// chain is resolved first by recursion, so missing ancestors are created top-down;
        /// matching is by Id, then by RepresentsSameNode, among the parent's children or else the
        /// top-level elements.
        /// </summary>
        private IMediaLibraryItemInternal FindOrCreateItem(IMediaLibraryItemInternal element)
        {
            IMediaLibraryItemInternal parent = null;
            if (element.Parent != null)
            {
                parent = FindOrCreateItem(element.Parent);
            }

            IEnumerable<IMediaLibraryItemInternal> nodesToCheck = parent != null ? parent.Children : mediaManager.Library.Elements;

            IMediaLibraryItemInternal r = nodesToCheck.FirstOrDefault(x => x.Id == element.Id);
            if (r != null)
                return r;

            foreach (IMediaLibraryItemInternal item in nodesToCheck)
            {
                if (item.RepresentsSameNode(element))
                    return item;
            }

            #region Media files exist check

            // isTranscoded becomes true when any required file is missing under the library root:
            // thumbnail and transcoded file for images and videos, plus the suffixed companion
            // file for videos; other nodes never set it.
            IMediaLibraryImageItemInternal imageElement = element as IMediaLibraryImageItemInternal;

            bool isTranscoded = false;
            if (imageElement != null)
            {
                if (!File.Exists(Path.Combine(mediaManager.LibraryRootPath, imageElement.ThumbnailPath)))
                {
                    isTranscoded = true;
                }

                if (!File.Exists(Path.Combine(mediaManager.LibraryRootPath, imageElement.TranscodedFilePath)))
                {
                    isTranscoded = true;
                }

                if (element is IMediaLibraryVideoItemInternal)
                {
                    if (!File.Exists(Path.Combine(mediaManager.LibraryRootPath, imageElement.TranscodedFilePath + WSW.P(138907))))
                    {
                        isTranscoded = true;
                    }
                }
            }

            #endregion

            #region Create element

            // Paths in the new media items are made absolute under the library root, the form the
            // upload branch compares against.
            if (element.Category == MediaFileType.Video)
            {
                IMediaLibraryVideoItemInternal videoElement = element as IMediaLibraryVideoItemInternal;

                if (videoElement != null)
                {
                    r = new MediaLibraryVideoItem()
                    {
                        ItemType = MediaTopologyType.MediaItem,
                        Category = videoElement.Category,
                        DisplayName = videoElement.DisplayName,
                        Id = videoElement.Id,
                        Children = new List<IMediaLibraryItemInternal>(),
                        Hash = videoElement.Hash,
                        Width = videoElement.Width,
                        Height = videoElement.Height,
                        OriginalFilePath = videoElement.OriginalFilePath,
                        ThumbnailPath = Path.Combine(mediaManager.LibraryRootPath, videoElement.ThumbnailPath),
                        TranscodedFilePath = Path.Combine(mediaManager.LibraryRootPath, videoElement.TranscodedFilePath ),
                        EncodedWidth = videoElement.EncodedWidth,
                        EncodedHeight = videoElement.EncodedHeight,
                        Framerate = videoElement.Framerate,
                        Duration = videoElement.Duration,
                    };
                }
            }

            if (element.Category == MediaFileType.Image)
            {
                imageElement = element as IMediaLibraryImageItemInternal;
                if (imageElement != null)
                {
                    r = new MediaLibraryImageItem()
                    {
                        ItemType = MediaTopologyType.MediaItem,
                        Category = imageElement.Category,
                        DisplayName = imageElement.DisplayName,
                        Id = imageElement.Id,
                        Children = new List<IMediaLibraryItemInternal>(),
                        Hash = imageElement.Hash,
                        Width = imageElement.Width,
                        Height = imageElement.Height,
                        OriginalFilePath = imageElement.OriginalFilePath,
                        ThumbnailPath = Path.Combine(mediaManager.LibraryRootPath, imageElement.ThumbnailPath ),
                        TranscodedFilePath = Path.Combine(mediaManager.LibraryRootPath, imageElement.TranscodedFilePath),
                    };
                }
            }

            // Any node that is not a media item becomes a plain item, overriding anything built
            // above; a media item whose category does not fit its type leaves r null.
            if (element.ItemType != MediaTopologyType.MediaItem)
            {
                r = new MediaLibraryItem()
                {
                    ItemType = element.ItemType,
                    Category = element.Category,
                    DisplayName = element.DisplayName,
                    Id = element.Id,
                    Children = new List<IMediaLibraryItemInternal>(),
                };
            }

            #endregion

            if (r != null)
            {
                r.Parent = parent;

                // An item with a missing file is parked with its Parent set but not attached; the
                // upload branch attaches it once its files exist. All other items are attached
                // now.
                if (isTranscoded)
                {
                    pendingItems.Add(r);
                }
                else if (r.Parent != null)
                {
                    r.Parent.AddChild(r);
                }
                else
                {
                    mediaManager.Library.AddElement(r);
                }

                return r;
            }

            // Null makes AddToLibrary stop.
            return null;
        }

        #endregion
    }
}
