/*
 * Accepts authenticated POST uploads under the media API route and dispatches on the path that
 * follows it. Single media files are streamed to a temporary file in the library root and moved
 * into place for items that are waiting on them. A library XML upload is merged into the live
 * library: items whose thumbnail or transcoded files are absent are held in a shared pending list
 * until file uploads complete them. Show files are written to a configuration or backup folder and
 * then loaded. Stream configuration is imported from an in-memory buffer. Work that touches the
 * library or show runs through the synchronization target, and access to the pending list is
 * wrapped in a lock on it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using Torverex.Content.MediaLibrary;
using Torverex.Contracts.Content;
using Torverex.Contracts.Internal;
using Torverex.Contracts.Internal.Content;
using Torverex.Contracts.Internal.ShowManagement;
using Torverex.Contracts.Internal.ShowManagement.Persistence;
using Torverex.Contracts.Internal.Threading;
using log4net;
using SympholightCore.Backup;
using SympholightCore.Http.Core;
using SympholightWebApi.Internal;
using HttpMethod = SympholightCore.Http.Core.HttpMethod;

namespace A
{
  internal sealed class MediaUploadHandler : IHttpRequestHandler
  {
    private readonly IShowFileManager showFileManager;
    private readonly MediaManager mediaManager;
    private readonly ISynchronizationTarget synchronizationTarget;
    /// <summary>
    /// Set by the library.xml route and read later by ApplyUploadedLibrary and the response
    /// builder; reset to null when that route fails.
    /// </summary>
    private MediaLibraryXml uploadedLibrary;
    private readonly IPathHelper pathHelper;
    private readonly IBackupManager backupManager;
    /// <summary>
    /// Library items created during a library import whose media files were not yet on disk; each
    /// stays here until uploads supply all its files, then it is attached. The list also serves as
    /// the lock object for that work.
    /// </summary>
    private readonly List<IMediaLibraryItemInternal> pendingItems = new List<IMediaLibraryItemInternal>();
    private readonly ILog log = LogManager.GetLogger("Sympholight Core", "Sympholight.Core.MultipartRx.MediaContent");

    public MediaUploadHandler(
      IShowFileManager showFileManager, MediaManager mediaManager, ISynchronizationTarget synchronizationTarget,
      IPathHelper pathHelper, IBackupManager backupManager)
    {
      this.showFileManager = showFileManager;
      this.mediaManager = mediaManager;
      this.synchronizationTarget = synchronizationTarget;
      this.pathHelper = pathHelper;
      this.backupManager = backupManager;
    }

    /// <summary>
    /// Route prefix; Handle strips exactly this many characters from the unescaped path, so
    /// "/api/media/show.xml" becomes "/show.xml".
    /// </summary>
    public string Key { get; } = "/api/media";

    /// <summary>
    /// Every route of this handler requires authentication, whatever the URL.
    /// </summary>
    public bool RequiresAuthentication(HttpServer server, string url)
    {
      return true;
    }

    public void Handle(HttpContext context)
    {
      if (context.Request.HttpMethod != HttpMethod.Post)
      {
        context.CloseWithHttpError(HttpStatusCode.BadRequest, "Only POST requests are supported.");
        return;
      }

      var route = Uri.UnescapeDataString(context.Request.Url.AbsolutePath).Remove(0, Key.Length);
      switch (route)
      {
        // The body is written to a unique temporary file in the library root first. The response
        // is sent before the file is placed, so the status reports only whether the body arrived
        // with a file name.
        case "/upload-item":
        {
          var tempPath = Path.Combine(mediaManager.LibraryRootPath,
            "~torverex_temp_upload_file." + Guid.NewGuid() + ".tmp");
          try
          {
            string fileName;
            bool received;
            using (var fileStream =
                   new FileStream(tempPath, FileMode.Create, FileAccess.Write, FileShare.None))
            {
              received = context.GetRequestContent(fileStream, long.MaxValue, out fileName);
            }

            if (received && !string.IsNullOrEmpty(fileName))
            {
              context.Response.StatusCode = 200;
              context.SendAndClose("Media item saved.", "text/plain");
            }
            else
            {
              context.Response.StatusCode = 500;
              context.SendAndClose("There was an issue uploading the media item.", "text/plain");
            }

            // The target must not already exist and must resolve inside the library root, so names
            // such as "..\x" are refused. Comparisons below are exact strings: pending paths were
            // built by ResolveItem as LibraryRootPath joined with the item's relative path, so
            // root "D:\Media" and name "thumbs\a.jpg" must equal "D:\Media\thumbs\a.jpg".
            if (!string.IsNullOrEmpty(fileName))
            {
              var targetPath = Path.Combine(mediaManager.LibraryRootPath, fileName);
              if (received && !File.Exists(targetPath) && IsInsideFolder(mediaManager.LibraryRootPath, targetPath))
              {
                lock (pendingItems)
                {
                  // Finds the pending item that references this path; items that do not reference
                  // it are skipped with continue.
                  for (var i = 0; i < pendingItems.Count; i++)
                  {
                    var commit = new PendingItemCommit();
                    commit.Owner = this;
                    commit.Item = pendingItems[i];
                    var imageItem = commit.Item as IMediaLibraryImageItemInternal;
                    var videoItem = commit.Item as IMediaLibraryVideoItemInternal;
                    var complete = false;
                    if (videoItem != null)
                    {
                      // A video item needs three files: thumbnail, transcoded file and the same
                      // transcoded path with ".h264.mp4" appended.
                      if (targetPath != videoItem.ThumbnailPath &&
                          targetPath != videoItem.TranscodedFilePath &&
                          targetPath != videoItem.TranscodedFilePath + ".h264.mp4")
                      {
                        continue;
                      }

                      // If a second pending item refers to the same path, it finds the file
                      // already moved and only re-checks completeness.
                      if (!File.Exists(targetPath))
                      {
                        File.Move(tempPath, targetPath);
                      }

                      complete = File.Exists(videoItem.ThumbnailPath) &&
                                 File.Exists(videoItem.TranscodedFilePath) &&
                                 File.Exists(videoItem.TranscodedFilePath + ".h264.mp4");
                    }
                    else if (imageItem != null)
                    {
                      if (targetPath != imageItem.ThumbnailPath &&
                          targetPath != imageItem.TranscodedFilePath)
                      {
                        continue;
                      }

                      if (!File.Exists(targetPath))
                      {
                        File.Move(tempPath, targetPath);
                      }

                      complete = File.Exists(imageItem.ThumbnailPath) &&
                                 File.Exists(imageItem.TranscodedFilePath);
                    }

                    // Only a fully supplied item is attached, inside the synchronization target.
                    // The loop stops after this first commit, which also keeps the index valid
                    // after RemoveAt.
                    if (complete)
                    {
                      synchronizationTarget.ExecuteSynchronized(commit.Commit);
                      pendingItems.RemoveAt(i);
                      break;
                    }
                  }
                }
              }
            }

            // Removes the temporary file when no pending item claimed it; after a move the
            // temporary path no longer exists and File.Delete does nothing.
            File.Delete(tempPath);
          }
          catch (Exception ex)
          {
            // Cleanup failures are swallowed so the original error is what gets reported.
            try
            {
              File.Delete(tempPath);
            }
            catch (Exception)
            {
            }

            context.Response.StatusCode = 500;
            context.SendAndClose("There was an error: " + ex.Message, "text/plain");
          }

          break;
        }
        // The body is buffered in memory, rewound and parsed into the shared uploadedLibrary field
        // before being merged.
        case "/library.xml":
          try
          {
            bool received;
            using (var memoryStream = new MemoryStream())
            {
              string fileName;
              received = context.GetRequestContent(memoryStream, long.MaxValue, out fileName);
              if (received)
              {
                memoryStream.Seek(0L, SeekOrigin.Begin);
                uploadedLibrary = MediaLibraryXml.FromXml(memoryStream);
              }
            }

            if (received)
            {
              // Holds the pending-list lock for the whole merge, so file uploads cannot commit
              // items while the list is cleared and rebuilt.
              lock (pendingItems)
              {
                synchronizationTarget.ExecuteSynchronized(ApplyUploadedLibrary);
              }

              context.Response.StatusCode = 200;
              // Lists, one Id per line, the uploaded items that are still not in the library after
              // the merge, that is those held as pending or that could not be resolved. For
              // example, an image whose thumbnail is missing adds its Id here.
              var mediaItems = MediaManager.GetMediaItems(uploadedLibrary);
              var stringBuilder = new StringBuilder();
              foreach (var mediaItem in mediaItems)
              {
                if (mediaManager.FindById(mediaItem.Id) == null)
                {
                  stringBuilder.AppendLine(mediaItem.Id.ToString());
                }
              }

              context.SendAndClose(stringBuilder.ToString(), "text/plain");
            }
            else
            {
              context.Response.StatusCode = 500;
              context.SendAndClose("There was an issue uploading the library.xml file.", "text/plain");
            }
          }
          catch (Exception ex)
          {
            uploadedLibrary = null;
            context.Response.StatusCode = 500;
            context.SendAndClose("There was an issue updating the library: " + ex.Message, "text/plain");
          }

          break;
        // Both show routes share SaveAndLoadShow and differ only in whether the upload is treated
        // as show.xml.
        case "/show.xml":
        case "/master.srsx":
        {
          var isShowXml = route.Equals("/show.xml");
          int statusCode;
          string uploadedName;
          var message = SaveAndLoadShow(context, pathHelper, backupManager, synchronizationTarget, showFileManager,
            isShowXml, out statusCode, out uploadedName, log);
          context.Response.StatusCode = statusCode;
          context.SendAndClose(message, "text/plain");
          break;
        }
        // The buffer is rewound so ImportFromStream reads from its start; the import runs through
        // the synchronization target while the buffer is still open.
        case "/stream.tsdmx":
          try
          {
            using (var memoryStream = new MemoryStream())
            {
              var import = new StreamImport();
              import.Owner = this;
              import.Data = memoryStream;
              string fileName;
              var received = context.GetRequestContent(memoryStream, long.MaxValue, out fileName);
              if (received)
              {
                memoryStream.Seek(0L, SeekOrigin.Begin);
                synchronizationTarget.ExecuteSynchronized(import.Import);
                context.Response.StatusCode = 200;
                context.SendAndClose("Stream configuration updated.", "text/plain");
              }
              else
              {
                context.Response.StatusCode = 500;
                context.SendAndClose("There was an issue uploading the stream configuration.", "text/plain");
              }
            }
          }
          catch (Exception ex)
          {
            context.Response.StatusCode = 500;
            context.SendAndClose("There was an issue updating the stream configuration: " + ex.Message, "text/plain");
          }
          break;
        default:
          context.CloseWithHttpError(HttpStatusCode.NotFound, null);
          break;
      }
    }

    /// <summary>
    /// Stores an uploaded show file and, unless this instance is a backup follower, loads it. The
    /// returned text is the response message and statusCode mirrors the outcome; it starts at 500
    /// and is set to 200 only after the file is written. fileName returns the name sent by the
    /// client, or the default applied here.
    /// </summary>
    internal static string SaveAndLoadShow(HttpContext context, IPathHelper pathHelper, IBackupManager backupManager,
      ISynchronizationTarget synchronizationTarget, IShowFileManager showFileManager, bool isShowXml,
      out int statusCode, out string fileName, ILog log = null)
    {
      var loader = new ShowLoader();
      loader.ShowFileManager = showFileManager;
      statusCode = 500;
      fileName = null;
      try
      {
        using (var memoryStream = new MemoryStream())
        {
          if (!context.GetRequestContent(memoryStream, long.MaxValue, out fileName))
          {
            return "There was an issue uploading the .srsx or xml files.";
          }

          string directory;

          string targetName;
          // Non-show.xml uploads, and any upload on the core platform, go to the ShowConfiguration
          // folder under the client's name ("show.srsx" if none). Otherwise the file goes to the
          // backup folder named BackupShowName plus the uploaded extension, so "foo.xml" keeps
          // only ".xml".
          if (!isShowXml || backupManager.IsCorePlatform)
          {
            if (string.IsNullOrEmpty(fileName))
            {
              fileName = "show.srsx";
            }

            directory = pathHelper.GetPath(RootPathKind.ConfigFiles, VersionedPath.Program,
              new string[1] {"ShowConfiguration"});
            targetName = fileName;
          }
          else
          {
            directory = BackupManager.BuildBackupFolderPath(pathHelper, backupManager.IsCorePlatform);
            var extension = Path.GetExtension(fileName);
            targetName = BackupManager.BackupShowName + extension;
          }

          // Rejects names that would resolve outside the chosen folder.
          if (!IsInsideFolder(directory, Path.Combine(directory, targetName)))
          {
            return "There was an issue uploading the .srsx or xml files. Invalid file name.";
          }

          // Every file already in the folder is deleted first, so only the new upload remains; a
          // failed delete is logged and the save continues.
          var directoryExists = Directory.Exists(directory);
          if (directoryExists)
          {
            try
            {
              var dirInfo = new DirectoryInfo(directory);

              var files = dirInfo.GetFiles();

              foreach (var file in files)
              {
                log?.Info("Deleting: " + file.FullName);

                file.Delete();
              }
            }
            catch (Exception ex)
            {
              log?.Error("Error deleting backup show folder: " + directory + ", Exception; " + ex.Message);
            }
          }
          else
          {
            Directory.CreateDirectory(directory);
          }

          memoryStream.Seek(0L, SeekOrigin.Begin);
          loader.FilePath = Path.Combine(directory, targetName);
          var fileStream = new FileStream(loader.FilePath, FileMode.Create, FileAccess.ReadWrite);
          memoryStream.CopyTo(fileStream);
          fileStream.Close();
          log?.Info("Show file saved to: " + loader.FilePath);
          statusCode = 200;
          var message = "success";
          // A follower (backup enabled but not master) only stores the file; loading happens
          // elsewhere.
          var isFollower = backupManager.Enabled && !backupManager.IsMaster;
          if (!isFollower)
          {
            // Preset so the switch reads MissingMedia unless Load stores its own result.
            loader.Result = LoadShowResult.MissingMedia;
            memoryStream.Seek(0L, SeekOrigin.Begin);
            synchronizationTarget.ExecuteSynchronized(loader.Load);

            // Only Success keeps status 200; every other result, including RenderError whose
            // message says the show still works, reports 500.
            switch (loader.Result)
            {
              case LoadShowResult.Success:
                context.Response.StatusCode = 200;
                message = "File: " + fileName + " successfully uploaded and loaded.";
                break;
              case LoadShowResult.MissingMedia:
                context.Response.StatusCode = 500;
                statusCode = 500;
                message = "File: " + fileName + " uploaded and but could not be successfully loaded.  Media is missing.";
                break;
              case LoadShowResult.GenericError:
                context.Response.StatusCode = 500;
                statusCode = 500;
                message = "File: " + fileName +
                          " uploaded and but could not be successfully loaded.  There was a general error.";
                break;
              case LoadShowResult.RenderError:
                context.Response.StatusCode = 500;
                statusCode = 500;
                message = "File: " + fileName + " was loaded with a compiler error, but will still work.";
                break;
              case LoadShowResult.InvalidContent:
                context.Response.StatusCode = 500;
                statusCode = 500;
                message = "File: " + fileName +
                          " uploaded and but could not be successfully loaded.  There was general invalid content error.";
                break;
              case LoadShowResult.Aborted:
                context.Response.StatusCode = 500;
                statusCode = 500;
                message = "File: " + fileName +
                          " uploaded and but could not be successfully loaded.  The operation was aborted.";
                break;
              default:
                context.Response.StatusCode = 500;
                statusCode = 500;
                message = "File: " + fileName +
                          " uploaded and but could not be successfully loaded.  There was an unknown error.";
                break;
            }
          }

          return message;
        }
      }
      catch (Exception ex)
      {
        return "There was an error: " + ex.Message;
      }
    }

    /// <summary>
    /// Normalizes both paths and checks the full path starts with the folder plus one separator.
    /// With folder "C:\Lib", "C:\Lib\a.png" passes, while "C:\Library\a.png" and "C:\Lib\..\x"
    /// fail. Comparison ignores case.
    /// </summary>
    private static bool IsInsideFolder(string directory, string path)
    {
      var basePath = Path.GetFullPath(directory)
        .TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
      var fullPath = Path.GetFullPath(path);
      return fullPath.StartsWith(basePath, StringComparison.OrdinalIgnoreCase);
    }

    /// <summary>
    /// Depth-first walk that resolves an item and then each child in order, stopping at the first
    /// item that cannot be resolved.
    /// </summary>
    private bool ImportItemTree(IMediaLibraryItemInternal item)
    {
      if (ResolveItem(item) == null)
      {
        return false;
      }

      if (item.Children == null)
      {
        return true;
      }

      for (var i = 0; i < item.Children.Count(); i++)
      {
        if (!ImportItemTree(item.Children.ElementAt(i)))
        {
          return false;
        }
      }

      return true;
    }

    /// <summary>
    /// Returns the live library node for an uploaded item, creating it when absent. The parent is
    /// resolved first, recursively, so the item is searched among that parent's children, or the
    /// library root elements when it has no parent. A match is by Id, then by RepresentsSameNode. A
    /// newly created item is attached at once only if its files exist; otherwise it is added to
    /// pendingItems with Parent set but not attached. Returns null when no item type applies.
    /// </summary>
    private IMediaLibraryItemInternal ResolveItem(IMediaLibraryItemInternal item)
    {
      var matcher = new IdMatcher();
      matcher.Item = item;
      IMediaLibraryItemInternal parent = null;
      if (matcher.Item.Parent != null)
      {
        parent = ResolveItem(matcher.Item.Parent);
      }

      var siblings = (parent != null ? parent.Children : mediaManager.Library.Elements);
      var resolved = siblings.FirstOrDefault(matcher.Matches);
      if (resolved != null)
      {
        return resolved;
      }

      foreach (var sibling in siblings)
      {
        if (sibling.RepresentsSameNode(matcher.Item))
        {
          return sibling;
        }
      }

      var sourceImageItem = matcher.Item as IMediaLibraryImageItemInternal;
      var filesMissing = false;
      // The file check runs only for items exposing image data; a video item is also checked for
      // its ".h264.mp4" file.
      if (sourceImageItem != null)
      {
        if (!File.Exists(Path.Combine(mediaManager.LibraryRootPath, sourceImageItem.ThumbnailPath)))
        {
          filesMissing = true;
        }

        if (!File.Exists(Path.Combine(mediaManager.LibraryRootPath, sourceImageItem.TranscodedFilePath)))
        {
          filesMissing = true;
        }

        if (matcher.Item is IMediaLibraryVideoItemInternal && !File.Exists(Path.Combine(mediaManager.LibraryRootPath,
              sourceImageItem.TranscodedFilePath + ".h264.mp4")))
        {
          filesMissing = true;
        }
      }

      // Video and image nodes are rebuilt with thumbnail and transcoded paths made absolute under
      // LibraryRootPath, the form the upload route compares against.
      if (matcher.Item.Category == MediaFileType.Video)
      {
        var videoItem = matcher.Item as IMediaLibraryVideoItemInternal;
        if (videoItem != null)
        {
          resolved = new MediaLibraryVideoItem
          {
            ItemType = MediaTopologyType.Node, Category = videoItem.Category,
            DisplayName = videoItem.DisplayName, Id = videoItem.Id,
            Children = new List<IMediaLibraryItemInternal>(), Hash = videoItem.Hash,
            Width = videoItem.Width, Height = videoItem.Height,
            OriginalFilePath = videoItem.OriginalFilePath,
            ThumbnailPath = Path.Combine(mediaManager.LibraryRootPath, videoItem.ThumbnailPath),
            TranscodedFilePath = Path.Combine(mediaManager.LibraryRootPath, videoItem.TranscodedFilePath),
            EncodedWidth = videoItem.EncodedWidth,
            EncodedHeight = videoItem.EncodedHeight,
            Framerate = videoItem.Framerate,
            Duration = videoItem.Duration
          };
        }
      }

      if (matcher.Item.Category == MediaFileType.Image)
      {
        var imageItem = matcher.Item as IMediaLibraryImageItemInternal;
        if (imageItem != null)
        {
          resolved = new MediaLibraryImageItem
          {
            ItemType = MediaTopologyType.Node, Category = imageItem.Category,
            DisplayName = imageItem.DisplayName, Id = imageItem.Id,
            Children = new List<IMediaLibraryItemInternal>(), Hash = imageItem.Hash,
            Width = imageItem.Width, Height = imageItem.Height,
            OriginalFilePath = imageItem.OriginalFilePath,
            ThumbnailPath = Path.Combine(mediaManager.LibraryRootPath, imageItem.ThumbnailPath),
            TranscodedFilePath =
              Path.Combine(mediaManager.LibraryRootPath, imageItem.TranscodedFilePath)
          };
        }
      }

      // Any item that is not a Node is created as a plain item with empty children, replacing
      // whatever was built above.
      if (matcher.Item.ItemType != MediaTopologyType.Node)
      {
        resolved = new MediaLibraryItem
        {
          ItemType = matcher.Item.ItemType, Category = matcher.Item.Category, DisplayName = matcher.Item.DisplayName,
          Id = matcher.Item.Id, Children = new List<IMediaLibraryItemInternal>()
        };
      }

      if (resolved != null)
      {
        resolved.Parent = parent;
        if (filesMissing)
        {
          pendingItems.Add(resolved);
        }
        else if (resolved.Parent != null)
        {
          resolved.Parent.AddChild(resolved);
        }
        else
        {
          mediaManager.Library.AddElement(resolved);
        }

        return resolved;
      }

      return null;
    }

    /// <summary>
    /// Merges uploadedLibrary into the live library; run through the synchronization target while
    /// the pending lock is held. Top-level parents are cleared before FixParentChildRelation is run
    /// on each tree.
    /// </summary>
    private void ApplyUploadedLibrary()
    {
      foreach (var element in uploadedLibrary.Elements)
      {
        element.Parent = null;
        MediaManager.FixParentChildRelation(element);
      }

      // Pending items from an earlier import are dropped, so only this import's items wait for
      // files.
      pendingItems.Clear();
      foreach (var element in uploadedLibrary.Elements)
      {
        ImportItemTree(element);
      }

      // The library is saved and observers notified once, after all trees are imported.
      mediaManager.SaveLibraryToXml();
      mediaManager.FireLibraryChanged(null);
    }

    /// <summary>
    /// Bundles a completed pending item with its handler so Commit can be passed as a parameterless
    /// delegate to ExecuteSynchronized.
    /// </summary>
    private sealed class PendingItemCommit
    {
      public IMediaLibraryItemInternal Item;
      public MediaUploadHandler Owner;

      /// <summary>
      /// Attaches the item to its recorded parent or to the library root, then saves the library
      /// and raises the change event.
      /// </summary>
      internal void Commit()
      {
        if (Item.Parent != null)
        {
          Item.Parent.AddChild(Item);
        }
        else
        {
          Owner.mediaManager.Library.AddElement(Item);
        }

        Owner.mediaManager.SaveLibraryToXml();
        Owner.mediaManager.FireLibraryChanged(null);
      }
    }

    /// <summary>
    /// Holds the uploaded buffer so Import can run as a parameterless delegate; the buffer must
    /// already be rewound.
    /// </summary>
    private sealed class StreamImport
    {
      public MemoryStream Data;

      public MediaUploadHandler Owner;

      internal void Import()
      {
        Owner.showFileManager.LibraryManager.ImportFromStream(Data);
      }
    }

    /// <summary>
    /// Carries the path in and the load result out of Load, which SaveAndLoadShow runs through the
    /// synchronization target.
    /// </summary>
    private sealed class ShowLoader
    {
      public IShowFileManager ShowFileManager;

      public string FilePath;

      public LoadShowResult Result;

      internal void Load()
      {
        Result = ShowFileManager.LoadFromFile(FilePath);
      }
    }

    /// <summary>
    /// Predicate holder for FirstOrDefault: matches candidates whose Id equals that of Item.
    /// </summary>
    private sealed class IdMatcher
    {
      public IMediaLibraryItemInternal Item;

      internal bool Matches(IMediaLibraryItemInternal candidate)
      {
        return candidate.Id == Item.Id;
      }
    }
  }
}
