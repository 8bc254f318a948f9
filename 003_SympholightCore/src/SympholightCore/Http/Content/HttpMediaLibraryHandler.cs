/*
 * Receives media files, a media library description, show or backup files and library deliveries
 * over authenticated POST requests, and routes them by the path that follows "/media". An uploaded
 * library is merged into the local MediaManager library. Each node is matched by Id or
 * RepresentsSameNode, or created. Media nodes whose files are not yet on disk are parked in a
 * shared pending list. Later media uploads are stored under their hash name and attach a parked
 * item once all its files exist. The pending list is guarded by a lock, and library changes run
 * through ExecuteSynchronized.
 */
using System;
using Torverex.Content.MediaLibrary;
using Torverex.Contracts.Content;
using Torverex.Contracts;
using SympholightCore.Http.Core;
using System.Net;
using System.Collections.Generic;
using System.Text;
using System.IO;
using SympholightCore.ShowManagement.Persistence;
using SympholightCore.Backup;
using System.Linq;
using System.Net.Http;
using Torverex.Contracts.Internal.Content;
using Torverex.Contracts.Internal.ShowManagement;
using Torverex.Contracts.Internal;
using Torverex.Contracts.Internal.ShowManagement.Persistence;
using Torverex.Contracts.Internal.Threading;
using Torverex.Contracts.Internal.Logging;
using log4net;

namespace SympholightCore.Http.Content
{
  internal sealed class HttpMediaLibraryHandler : IHttpRequestHandler
  {
    private readonly IShowFileManager _showFileManager;
    private readonly MediaManager _mediaManager;
    private readonly ISynchronizationTarget _synchronizationTarget;
    /// <summary>
    /// Holds items from the last imported library whose media files were missing. GetLocalParent
    /// fills it, media uploads drain it and ImportLibrary empties it. It is also the lock object
    /// shared by those paths.
    /// </summary>
    private readonly List<IMediaLibraryItemInternal> _mediaItemsWithoutParent = new List<IMediaLibraryItemInternal>();
    private readonly ILog _logger = LogManager.GetLogger(nameof(HttpMediaLibraryHandler));
    /// <summary>
    /// Holds the library parsed by the latest "/medialib" request. ImportLibrary reads it and the
    /// reply lists its unresolved ids. A failure resets it to null.
    /// </summary>
    private MediaLibraryXml _newLibrary;

    private readonly IPathHelper _pathHelper;

    private readonly IBackupManager _backupManager;

    public HttpMediaLibraryHandler(IShowFileManager showFileManager,
                               MediaManager mediaManager,
                               ISynchronizationTarget synchronizationTarget,
                               IPathHelper pathHelper, IBackupManager backupManager)
    {
      _showFileManager = showFileManager;
      _mediaManager = mediaManager;
      _synchronizationTarget = synchronizationTarget;
      _pathHelper = pathHelper;
      _backupManager = backupManager;
    }

    /// <summary>
    /// Route prefix. Handle strips its length from the request path, so "/media/medialib" becomes
    /// "/medialib" and "/media/media" becomes "/media".
    /// </summary>
    public string Key { get; } = "/media";

    public bool RequiresAuthentication(HttpServer server, string url)
    {
      // Every route of this handler requires authentication, whatever the url.
      return true;
    }

    public void Handle(HttpContext context)
    {
      if (context.Request.HttpMethod != Core.HttpMethod.Post)
      {
        context.CloseWithHttpError(HttpStatusCode.BadRequest, "Use POST to fill the media library!");
        return;
      }
      // The path is unescaped before the prefix is cut, so percent-encoded routes still match the
      // cases below.
      string absolutePath = Uri.UnescapeDataString(context.Request.Url.AbsolutePath).Remove(0, Key.Length);
      switch (absolutePath)
      {
        case "/media":
          {
            //创建一个临时文件
            string tempFileName = Path.Combine(_mediaManager.LibraryRootPath, "sympholight_media_upload_" + Guid.NewGuid().ToString() + ".tmp");
            // The temporary file sits in the library root with a GUID name, so parallel uploads do
            // not collide and the later File.Move is a rename within the same folder.
            try
            {
              string hashValue;
              bool success;
              using (var tempFileStream = new FileStream(tempFileName, FileMode.Create, FileAccess.Write, FileShare.None))
              {
                // The body is streamed to disk with no size limit. The out string is taken as the
                // content hash and later becomes the stored file name.
                success = context.GetRequestContent(tempFileStream, long.MaxValue, out hashValue);
              }

              // A 200 reply needs both a successful read and a non-empty hash. The reply is sent
              // before the file is placed, so the client is not told whether a pending item
              // matched.
              if (success && !string.IsNullOrEmpty(hashValue))
              {
                context.Response.StatusCode = 200;
                context.SendAndClose("media received", "text/plain");
              }
              else
              {
                context.Response.StatusCode = 500;
                context.SendAndClose("media received, but an error occured", "text/plain");
              }

              if (!string.IsNullOrEmpty(hashValue))
              {
                // Stored media files are named by hash in the library root. An upload whose target
                // already exists is not placed again, and its temp file is deleted below.
                string path = Path.Combine(_mediaManager.LibraryRootPath, hashValue);
                if (success && !File.Exists(path))
                {
                  //为了安全使用lock进行线程。
                  lock (_mediaItemsWithoutParent)
                  {
                    //for循环进行遍历，主要用于将获取该媒体资源往上追加
                    for (int i = 0; i < _mediaItemsWithoutParent.Count; i++)
                    {
                      IMediaLibraryItemInternal foundMediaItem = _mediaItemsWithoutParent[i];

                      var foundMediaImageItem = foundMediaItem as IMediaLibraryImageItemInternal;
                      var foundMediaVideo = foundMediaItem as IMediaLibraryVideoItemInternal;

                      bool mediaFilesFound = false;

                      //该媒体资源可能的文件类型
                      if (foundMediaVideo != null)
                      {
                        // Pending items hold absolute paths built by GetLocalParent from
                        // LibraryRootPath, so a plain string comparison with path finds the item
                        // this file belongs to. Items that do not match are skipped.
                        if (path != foundMediaVideo.ThumbnailPath &&
                            path != foundMediaVideo.TranscodedFilePath &&
                            path != foundMediaVideo.TranscodedFilePath + ".audio")
                        {
                          continue;
                        }
                        // Only the first matching item moves the temp file. A later item sharing
                        // the same path finds it already there and only checks its own
                        // completeness.
                        if (!File.Exists(path))
                        {
                          File.Move(tempFileName, path);
                        }
                        // A video is complete when its thumbnail, its transcoded file and the
                        // transcoded file with ".audio" appended all exist. If not, the loop goes
                        // on and the item stays pending.
                        mediaFilesFound =
                          File.Exists(foundMediaVideo.ThumbnailPath) &&
                          File.Exists(foundMediaVideo.TranscodedFilePath) &&
                          File.Exists(foundMediaVideo.TranscodedFilePath + ".audio");
                      }
                      else if (foundMediaImageItem != null)
                      {
                        if (path != foundMediaImageItem.ThumbnailPath &&
                            path != foundMediaImageItem.TranscodedFilePath)
                        {
                          continue;
                        }
                        if (!File.Exists(path))
                        {
                          File.Move(tempFileName, path);
                        }
                        // An image needs only its thumbnail and transcoded file.
                        mediaFilesFound =
                          File.Exists(foundMediaImageItem.ThumbnailPath) &&
                          File.Exists(foundMediaImageItem.TranscodedFilePath);
                      }

                      // A completed item is attached to its resolved parent, or to the library
                      // root when it has none. The library is then saved and listeners are
                      // notified, all inside ExecuteSynchronized.
                      if (mediaFilesFound)
                      {
                        //所有操作完毕之后，调用方法execute同步操作，将该条数据从列表中删除
                        _synchronizationTarget.ExecuteSynchronized(delegate
                        {
                          if (foundMediaItem.Parent != null)
                          {
                            foundMediaItem.Parent.AddChild(foundMediaItem);
                          }
                          else
                          {
                            _mediaManager.Library.AddElement(foundMediaItem);
                          }
                          _mediaManager.SaveLibraryToXml();
                          _mediaManager.FireLibraryChanged(null);
                        });
                        _mediaItemsWithoutParent.RemoveAt(i);
                        // Breaking right after RemoveAt keeps the index valid. One upload
                        // completes at most one pending item.
                        break;
                      }
                    }
                  }
                }
              }
              // Removes the temp file when it was not moved. File.Delete does not throw when the
              // file is already gone.
              File.Delete(tempFileName);
            }
            catch (Exception ex)
            {
              // A cleanup failure must not hide the original error, which is reported with status
              // 500.
              try
              {
                File.Delete(tempFileName);
              }
              catch (Exception)
              {
                // swallow
              }
              context.Response.StatusCode = 500;
              context.SendAndClose("media received, but an error occured, " +ex.Message, "text/plain");
            }
          }
          break;
        // Reads an XML media library into memory, merges it into the local library and answers
        // with the ids still unresolved locally.
        case "/medialib":
          try
          {
            bool success;
            using (var stream = new MemoryStream())
            {
              string message;
              success = context.GetRequestContent(stream, Int64.MaxValue, out message);
              if (success)
              {
                stream.Seek(0, SeekOrigin.Begin);
                // FromXml must read from the start, hence the rewind after the body was written.
                _newLibrary = MediaLibraryXml.FromXml(stream);
              }
            }
            if (success)
            {
              // Holding the pending-list lock keeps media uploads away from the list while
              // ImportLibrary clears and refills it.
              lock (_mediaItemsWithoutParent)
              {
                _synchronizationTarget.ExecuteSynchronized(ImportLibrary);
              }
              context.Response.StatusCode = 200;
              // Each reply line is the Id of an uploaded item that FindById cannot resolve
              // locally. Items parked as pending were not added to the library, so their ids
              // appear here.
              IMediaLibraryImageItemInternal[] mediaItems = MediaManager.GetMediaItems(_newLibrary);
              var ids = new StringBuilder();
              for (int i = 0; i < mediaItems.Length; i++)
              {
                if (_mediaManager.FindById(mediaItems[i].Id) == null)
                {
                  ids.AppendLine(mediaItems[i].Id.ToString());
                }
              }
              context.SendAndClose(ids.ToString(), "text/plain");
            }
            else
            {
              context.Response.StatusCode = 500;
              context.SendAndClose("cannot update media library", "text/plain");
            }

          }
          catch (Exception exc)
          {
            // A failed parse or import leaves no half-read library behind.
            _newLibrary = null;
            context.Response.StatusCode = 500;
            context.SendAndClose("cannot update media library, " + exc.Message, "text/plain");
          }
          break;
        case "/show/upload":
        case "/backup/upload":
          {
            // Both routes share HandleShowOrBackup. The flag selects the backup-folder target for
            // show uploads on non-core platforms.
            bool isShowUpload = absolutePath.Equals("/show/upload");
            string fileName;
            int replyCode;
            string str = HandleShowOrBackup(context,_pathHelper, _backupManager, _synchronizationTarget,
              _showFileManager, isShowUpload, out replyCode, out fileName, _logger);
            context.Response.StatusCode = replyCode;
            context.SendAndClose(str, "text/plain");
          }
          break;
        case "/delivery":
          try
          {
            using (var stream = new MemoryStream())
            {
              string message;
              if (context.GetRequestContent(stream, Int64.MaxValue, out message))
              {
                stream.Seek(0, SeekOrigin.Begin);
                // The memory stream is rewound and handed to LibraryManager.ImportFromStream
                // inside ExecuteSynchronized.
                _synchronizationTarget.ExecuteSynchronized(() => _showFileManager.LibraryManager.ImportFromStream(stream));
                context.Response.StatusCode = 200;
                context.SendAndClose("delivery received", "text/plain");
              }
              else
              {
                context.Response.StatusCode = 500;
                context.SendAndClose("cannot update media library", "text/plain");
              }
            }
          }
          catch (Exception exc)
          {
            context.Response.StatusCode = 500;
            context.SendAndClose("cannot update media library, " + exc.Message, "text/plain");
          }
          break;
        default:
          // Any other route after the prefix gets 404.
          context.CloseWithHttpError(HttpStatusCode.NotFound);
          break;
      }
    }

    /// <summary>
    /// Reads an uploaded show or backup file, writes it into a target folder and may load it. It
    /// returns the reply text, puts the status in replyCode and the uploaded name in fileName.
    /// replyCode starts at 500 and becomes 200 only once the file is written, so every earlier
    /// return reports failure.
    /// </summary>
    internal static string HandleShowOrBackup(HttpContext context, IPathHelper pathHelper, IBackupManager backupManager, ISynchronizationTarget synchronizationTarget, IShowFileManager showFileManager, bool isShowUpload, out int replyCode, out string fileName, ILog logger = null)
    {
      replyCode = 500;
      fileName = null;

      try
      {
        using (var stream = new MemoryStream())
        {
          if (!context.GetRequestContent(stream, Int64.MaxValue, out fileName))
          {
            return "cannot update show";
          }
          string showFilePath;
          string destinationName;

          // A show upload on a non-core platform goes to the backup folder as BackupShowName plus
          // the extension of the sent name, so "Gala.symml" keeps only ".symml". Other uploads
          // keep their own name in the user profile "Show" folder, using "Default.symml" when none
          // is sent.
          if (isShowUpload && !backupManager.IsCorePlatform)
          {
            showFilePath = BackupManager.BuildBackupFolderPath(pathHelper, backupManager.IsCorePlatform);

            string showExt = Path.GetExtension(fileName);
            destinationName = BackupManager.BackupShowName + showExt;
          }
          else
          {
            if (String.IsNullOrEmpty(fileName))
            {
              fileName = "Default.symml";
            }

            showFilePath = pathHelper.GetPath(RootPathKind.UserProfile, VersionedPath.Volatile, "Show");
            destinationName = fileName;
          }

          string show = Path.Combine(showFilePath, destinationName);
          // Rejects names that resolve outside the target folder, such as "..\other.symml", before
          // anything is deleted or written.
          if (!IsInsideFolder(showFilePath, show))
          {
            return "cannot update show";
          }

          // Only the uploaded file is kept, because every file directly in the folder is deleted
          // first; subfolders are untouched. A failed delete is logged and the write still goes
          // ahead.
          bool folderExists = Directory.Exists(showFilePath);
          if (folderExists)
          {
            try
            {
              DirectoryInfo directory = new DirectoryInfo(showFilePath);
              FileInfo[] files = directory.GetFiles();
              foreach (FileInfo file in files)
              {
                if (logger != null)
                {
                  logger.Info("File" + file.FullName);
                }
                file.Delete();
              }
            }
            catch (Exception exc)
            {
              if (logger != null)
              {
                logger.Error("Error Deleting files from: " + showFilePath + ": " + exc.Message);
              }
            }
          }
          else
          {
            Directory.CreateDirectory(showFilePath);
          }
          // The request body is rewound and copied into the target; FileMode.Create truncates any
          // file of the same name.
          stream.Seek(0, SeekOrigin.Begin);
          var file2 = new FileStream(show, FileMode.Create, FileAccess.ReadWrite);
          stream.CopyTo(file2);
          file2.Close();

          if (logger != null)
          {
            logger.Info("show file uploaded:" + show);
          }

          replyCode = 200;

          string result = "show uploaded";

          // Despite its name, this flag is true when backup is enabled and this instance is not
          // master. Only then is loading skipped, and the reply stays "show uploaded".
          bool isMaster = backupManager.Enabled && !backupManager.IsMaster;
          if (!isMaster)
          {
            // Starting at Exception means a delegate that never assigns s is reported as a failed
            // load.
            LoadShowResult s = LoadShowResult.Exception;
            stream.Seek(0, SeekOrigin.Begin);
            synchronizationTarget.ExecuteSynchronized(() => s = showFileManager.LoadFromFile(show));

            // Each load result sets both the response status and replyCode. Only Success keeps
            // 200; every other value, unknown ones included, becomes 500 with a message naming the
            // file.
            switch (s)
            {
              case LoadShowResult.Success:
                context.Response.StatusCode = 200;
                result = "show \"" + fileName  + "\" loaded successfully";
                break;
              case LoadShowResult.Exception:
                context.Response.StatusCode = 500;
                replyCode = 500;
                result = "show " + fileName + " could NOT be loaded. Please re-export the file in the Sympholight Composer and try again.";
                break;
              case LoadShowResult.EngineCollision:
                context.Response.StatusCode = 500;
                replyCode = 500;
                result = "show " + fileName + " could NOT be loaded. The Engine did not respond.";
                break;
              case LoadShowResult.ShowVersionMismatch:
                context.Response.StatusCode = 500;
                replyCode = 500;
                result = "show " + fileName + " could NOT be loaded. The version of the file is not compatible with the player!";
                break;
              case LoadShowResult.LicensesNotMatch:
                context.Response.StatusCode = 500;
                replyCode = 500;
                result = "show " + fileName + " could NOT be loaded. The licenses do not match!";
                break;
              case LoadShowResult.TransitionWaitTimeout:
                context.Response.StatusCode = 500;
                replyCode = 500;
                result = "The show " + fileName + " could not been loaded. Current transition did not end in time.";
                break;
              default:
                context.Response.StatusCode = 500;
                replyCode = 500;
                result = "show " + fileName + " could NOT be loaded. An unknown problem appeared.";
                break;
            }
          }

          return result;
        }
      }
      catch (Exception exc)
      {
        return "cannot update show. " + exc.Message;
      }
    }

    /// <summary>
    /// Normalizes both paths and compares prefixes. The folder gets exactly one trailing separator,
    /// so "C:\Show2\a" is not taken as inside "C:\Show". The comparison ignores case.
    /// </summary>
    private static bool IsInsideFolder(string folder, string path)
    {
      string root = Path.GetFullPath(folder).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
      return Path.GetFullPath(path).StartsWith(root, StringComparison.OrdinalIgnoreCase);
    }

    #region import medialibrary

    /// <summary>
    /// Works depth-first: resolves or creates the local counterpart of sourceItem, then of each
    /// child in order. It returns false as soon as a node cannot be resolved, leaving later
    /// siblings unvisited. Null Children marks a leaf.
    /// </summary>
    private bool TakeOver(IMediaLibraryItemInternal sourceItem)
    {
      IMediaLibraryItemInternal parent = GetLocalParent(sourceItem);
      if (parent == null)
      {
        return false;
      }
      if (sourceItem.Children == null)
      {
        return true;
      }
      for (int i = 0; i < sourceItem.Children.Count(); i++)
      {
        if (!TakeOver(sourceItem.Children.ElementAt(i)))
        {
          return false;
        }
      }
      return true;
    }

    /// <summary>
    /// Finds or creates the local node for item. It first resolves the parent chain recursively, so
    /// a node is searched only among its local parent's children, or among the library root
    /// elements when it has no parent.
    /// </summary>
    private IMediaLibraryItemInternal GetLocalParent(IMediaLibraryItemInternal item)
    {
      IMediaLibraryItemInternal parent = null;
      if (item.Parent != null)
      {
        parent = GetLocalParent(item.Parent);
      }

      IEnumerable<IMediaLibraryItemInternal> list = parent != null ? parent.Children : _mediaManager.Library.Elements;
      // An Id match wins; RepresentsSameNode is the fallback.
      IMediaLibraryItemInternal result = list.FirstOrDefault(e => e.Id == item.Id);
      if (result != null)
      {
        return result;
      }
      foreach (var e in list)
      {
        if (e.RepresentsSameNode(item))
        {
          return e;
        }
      }

      // The missing-file check joins the imported item's relative paths to LibraryRootPath. Videos
      // also need the ".audio" companion of the transcoded file.
      var mediaImageItem = item as IMediaLibraryImageItemInternal;
      bool mediaFilesMissing = false;
      if (mediaImageItem != null)
      {
        if (!File.Exists(Path.Combine(_mediaManager.LibraryRootPath, mediaImageItem.ThumbnailPath)))
        {
          mediaFilesMissing = true;
        }
        if (!File.Exists(Path.Combine(_mediaManager.LibraryRootPath, mediaImageItem.TranscodedFilePath)))
        {
          mediaFilesMissing = true;
        }
        if (item is IMediaLibraryVideoItemInternal)
        {
          if (!File.Exists(Path.Combine(_mediaManager.LibraryRootPath, mediaImageItem.TranscodedFilePath + ".audio")))
          {
            mediaFilesMissing = true;
          }
        }
      }

      // New media nodes copy the imported metadata and store their thumbnail and transcoded paths
      // made absolute under LibraryRootPath. That is the form the media upload route compares
      // against.
      if (item.Category == MediaFileType.Video)
      {
        if (item is IMediaLibraryVideoItemInternal videoItem)
        {
          result = new MediaLibraryVideoItem
          {
            ItemType = MediaTopologyType.MediaFile,
            Category = videoItem.Category,
            DisplayName = videoItem.DisplayName,
            Id = videoItem.Id,
            Children = new List<IMediaLibraryItemInternal>(),
            Hash = videoItem.Hash,
            Width = videoItem.Width,
            Height = videoItem.Height,
            OriginalFilePath = videoItem.OriginalFilePath,
            ThumbnailPath = Path.Combine(_mediaManager.LibraryRootPath, videoItem.ThumbnailPath),
            TranscodedFilePath = Path.Combine(_mediaManager.LibraryRootPath, videoItem.TranscodedFilePath),
            EncodedWidth = videoItem.EncodedWidth,
            EncodedHeight = videoItem.EncodedHeight,
            Framerate = videoItem.Framerate,
            Duration = videoItem.Duration
          };
        }
      }
      if (item.Category == MediaFileType.Image)
      {
        if  (item is IMediaLibraryImageItemInternal imageItem)
        {
          result = new MediaLibraryImageItem
          {
            ItemType = MediaTopologyType.MediaFile,
            Category = imageItem.Category,
            DisplayName = imageItem.DisplayName,
            Id = imageItem.Id,
            Children = new List<IMediaLibraryItemInternal>(),
            Hash = imageItem.Hash,
            Width = imageItem.Width,
            Height = imageItem.Height,
            OriginalFilePath = imageItem.OriginalFilePath,
            ThumbnailPath = Path.Combine(_mediaManager.LibraryRootPath, imageItem.ThumbnailPath),
            TranscodedFilePath = Path.Combine(_mediaManager.LibraryRootPath, imageItem.TranscodedFilePath),
          };
        }

      }

      // Any node whose ItemType is not MediaFile becomes a plain MediaLibraryItem. A media file
      // whose category and interface type do not match leaves result null, so the method returns
      // null and TakeOver fails.
      if (item.ItemType != MediaTopologyType.MediaFile)
      {
        result = new MediaLibraryItem
        {
          ItemType = item.ItemType,
          Category = item.Category,
          DisplayName = item.DisplayName,
          Id = item.Id,
          Children = new List<IMediaLibraryItemInternal>()
        };
      }

      // The new node always gets its resolved parent set, but it is attached only when its files
      // are present. Otherwise it waits in the pending list until an upload completes its files.
      if (result != null)
      {
        result.Parent = parent;
        if (mediaFilesMissing)
        {
          _mediaItemsWithoutParent.Add(result);
        }
        else
        {
          if (parent != null)
          {
            result.Parent.AddChild(result);
          }
          else
          {
            _mediaManager.Library.AddElement(result);
          }
        }
        return result;
      }
      return null;
    }

    /// <summary>
    /// Runs inside ExecuteSynchronized while the pending-list lock is held by the "/medialib"
    /// route.
    /// </summary>
    private void ImportLibrary()
    {
      foreach (IMediaLibraryItemInternal mediaLibraryItemInternal in _newLibrary.Elements)
      {
        // Root elements are detached and their parent-child links fixed before any lookup, because
        // GetLocalParent walks Parent links upward.
        mediaLibraryItemInternal.Parent = null;
        MediaManager.FixParentChildRelation(mediaLibraryItemInternal);
      }
      // Items still pending from an earlier import are dropped, so only the new library's missing
      // files are waited for.
      _mediaItemsWithoutParent.Clear();
      foreach (IMediaLibraryItemInternal mediaLibraryItemInternal in _newLibrary.Elements)
      {
        TakeOver(mediaLibraryItemInternal);
      }
      // The library is saved and listeners notified once, after the whole tree is merged.
      _mediaManager.SaveLibraryToXml();
      _mediaManager.FireLibraryChanged(null);
    }

    #endregion
  }
}
