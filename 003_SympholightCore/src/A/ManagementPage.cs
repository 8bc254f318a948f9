/*
 * Builds the management menu: restart, power off, update, reset, packet capture, a directory
 * download and an access redirect. Each section appears only when IPlatformFeatures reports
 * support; the last two always appear. A POST to one of two update URLs streams a multipart upload
 * through UploadState. UploadState buffers chunks and writes them either as a single plain file
 * or, via WriteArchiveChunk, as an archive unpacked into several files. Every output path is
 * checked by ResolveInTarget. Restart, power off, update and reset are not run during the request:
 * a Delayed* delegate is attached to the returned PageResult, and a message is set for the page.
 */
using Torverex.Contracts.Internal;
using HttpMultipartParser;
using SympholightCore.Http.Core;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;

namespace A {
  /// <summary>
  /// The management section: restart, power off, updates, reset and packet capture.
  /// </summary>
  internal sealed class ManagementPage : IMenuModule {
    /// <summary>
    /// The platform features handler.
    /// </summary>
    private readonly IPlatformFeatures platform;
    /// <summary>
    /// The host platform HTTP GET handler.
    /// </summary>
    private readonly DirectoryRequestHandler hostHandler;
    /// <summary>
    /// The human-readable name of this section.
    /// </summary>
    private readonly string title;
    /// <summary>
    /// The target URI of this section.
    /// </summary>
    private readonly string uri;
    /// <summary>
    /// Initializes a new instance of the <see cref="ManagementPage"/> class.
    /// </summary>
    /// <param name="platform">The platform provider object to use for configuration.</param>
    /// <param name="hostHandler">The host platform HTTP GET handler.</param>
    public ManagementPage(IPlatformFeatures platform, DirectoryRequestHandler hostHandler) {
      this.platform = platform;
      this.hostHandler = hostHandler;
      this.title = OPS.K(317121);
      this.uri = OPS.K(317144);
    }
    /// <inheritdoc/>
    public string Title => this.title;
    /// <inheritdoc/>
    public string Uri => this.uri;
    /// <inheritdoc/>
    public bool ReadsFormData => true;

    /// <inheritdoc/>
    public MenuResult[] GetPages(SympholightCore.Http.Core.HttpContext context, Menu menu, string url, bool hasUsers, NameValueCollection formData) {
      // The two update URLs differ in the reply. The web variant answers directly and restarts.
      // The other falls through and shows the upload result in the update section of the normal
      // page.
      bool performUpdate = url == OPS.K(313436);
      bool performWebUpdate = url == OPS.K(313485);
      string restartError = null;
      string restartConfirmation = null;
      string poweroffError = null;
      string poweroffConfirmation = null;
      string updateError = null;
      string updateConfirmation = null;
      string resetError = null;
      string resetConfirmation = null;
      string captureError = null;
      string captureConfirmation = null;
      string networkConfirmation = null;
      Action restartImplementation = null;
      Action poweroffImplementation = null;
      Action updateImplementation = null;
      Action resetImplementation = null;
      // Nothing is changed on a GET; all the message and delegate variables stay null and the
      // pages render in their plain state.
      if (context.Request.HttpMethod == HttpMethod.Post) {
        if (performUpdate || performWebUpdate) {
          List<string> deleteIfFail = new List<string>();
          // deleteIfFail is the same list that UploadState fills, so the files ReceiveUpload
          // removes on failure are exactly those it created for this upload.
          var error = ReceiveUpload(context, this.platform.WebUpdateTargetPath, deleteIfFail, out int htmlCode, out string errorDetail);
          if (htmlCode.Equals((int)HttpStatusCode.OK)) {
            updateConfirmation = error;
          } else {
            updateError = error;
          }
          // The response is sent and closed before Restart is called, and the half-second sleep
          // sits between them. The restart follows whether the upload succeeded or failed.
          // ContentManager.HandledResults is returned instead of pages because the reply has
          // already been written.
          if (performWebUpdate) {
            var htmlResponse = htmlCode.Equals((int)HttpStatusCode.OK)
              ? new ActionCompletedTemplate(errorDetail, updateConfirmation).TransformText()
              : new ActionFailedTemplate(errorDetail, updateError).TransformText();
            context.SendAndClose(htmlResponse, OPS.K(313542));
            Thread.Sleep(500);
            this.platform.Restart();
            return ContentManager.HandledResults;
          }
        }
        // Perform any actual behaviors.
        string requestedOp = formData[OPS.K(313561)];
        if (requestedOp == OPS.K(313574)) {
          if (this.platform.CanRestart) {
            restartConfirmation = OPS.K(313715);
            // Only the delegate is stored here; it travels with the restart PageResult below, and
            // the confirmation text is shown in that section.
            restartImplementation = this.DelayedRestart;
          } else {
            restartError = OPS.K(313776);
          }
        } else if (requestedOp == OPS.K(313589)) {
          if (this.platform.CanPowerOff) {
            poweroffConfirmation = OPS.K(313867);
            poweroffImplementation = this.DelayedPowerOff;
          } else {
            poweroffError = OPS.K(313928);
          }
        } else if (requestedOp == OPS.K(313606)) {
          if (this.platform.CanTriggerUpdate) {
            // If CheckForUpdate returns false, a confirmation-style message is shown and no update
            // delegate is attached.
            if (this.platform.CheckForUpdate()) {
              updateConfirmation = OPS.K(314023);
              updateImplementation = this.DelayedUpdate;
            } else {
              updateConfirmation = OPS.K(314098);
            }
          } else {
            updateError = OPS.K(314139);
          }
        } else if (requestedOp == OPS.K(313619)) {
          if (this.platform.CanCaptureNetworkPackets) {
            // The operation value doubles as the field name that carries the start or stop choice.
            string captureAction = formData[OPS.K(313619)];
            if (captureAction == OPS.K(314228)) {
              captureConfirmation = OPS.K(314276);
              // Unlike restart or reset, capture start and stop run immediately within the
              // request, and the capture section carries no delegate.
              this.platform.StartNetworkPacketCapture(null);
            } else if (captureAction == OPS.K(314253)) {
              captureConfirmation = OPS.K(314341);
              this.platform.StopAllNetworkPacketCaptures();
            } else {
              captureError = OPS.K(314438);
            }
          } else {
            captureError = OPS.K(314471);
          }
        } else if (requestedOp == OPS.K(313634)) {
          if (this.platform.CanReset) {
            resetConfirmation = OPS.K(314592);
            resetImplementation = this.DelayedReset;
          } else {
            resetError = OPS.K(314687);
          }
        } else if (requestedOp == OPS.K(313665)) {
          networkConfirmation = OPS.K(314788);
          // The directory is sent as a zip on this same context, yet the method goes on to build
          // and return the normal pages.
          this.hostHandler.SendDirectoryAsZip(context);
        } else if (requestedOp == OPS.K(313690)) {
          // The response is closed with a 302 here, and the page list below is still built and
          // returned.
          context.Response.RedirectLocation = OPS.K(314831);
          context.Response.StatusCode = 302;
          context.Response.Close();
        }
      }

      // Sections are added in a fixed order: restart, power off, update, reset, capture, network,
      // access. Each gets only its own error or confirmation.
      List<MenuResult> result = new List<MenuResult>();
      if (this.platform.CanRestart) {
        var rebootPage = new TaskModule(OPS.K(313574), OPS.K(314844), OPS.K(314881), restartError, restartConfirmation);
        rebootPage.PushIndent(OPS.K(307920));
        result.Add(new PageResult(OPS.K(315321), rebootPage.TransformText(), HttpStatusCode.OK, restartImplementation));
      }
      if (this.platform.CanPowerOff) {
        var poweroffPage = new TaskModule(OPS.K(313589), OPS.K(315336), OPS.K(315377), poweroffError, poweroffConfirmation);
        poweroffPage.PushIndent(OPS.K(307920));
        result.Add(new PageResult(OPS.K(315867), poweroffPage.TransformText(), HttpStatusCode.OK, poweroffImplementation));
      }
      // When both web and plain updates are supported, only the web update section is shown. It
      // still receives the delegate set by a plain update request.
      if (this.platform.CanTriggerWebUpdate) {
        var webUpdatePage = new SoftwareUpdateSectionTemplate(updateError, updateConfirmation);
        webUpdatePage.PushIndent(OPS.K(307920));
        result.Add(new PageResult(OPS.K(315886), webUpdatePage.TransformText(), HttpStatusCode.OK, updateImplementation));
      } else if (this.platform.CanTriggerUpdate) {
        var updatePage = new TaskModule(OPS.K(313606), OPS.K(315939),
          OPS.K(315964), updateError, updateConfirmation);
        updatePage.PushIndent(OPS.K(307920));
        result.Add(new PageResult(OPS.K(316051), updatePage.TransformText(), HttpStatusCode.OK, updateImplementation));
      }
      if (this.platform.CanReset) {
        var resetPage = new TaskModule(OPS.K(313634), OPS.K(316082),
          OPS.K(316133), resetError, resetConfirmation);
        resetPage.PushIndent(OPS.K(307920));
        result.Add(new PageResult(OPS.K(316082), resetPage.TransformText(), HttpStatusCode.OK, resetImplementation));
      }
      if (this.platform.CanCaptureNetworkPackets) {
        var packetCapPage = new PacketCaptureSectionTemplate(captureError, captureConfirmation);
        packetCapPage.PushIndent(OPS.K(307920));
        result.Add(new PageResult(OPS.K(316453), packetCapPage.TransformText(), HttpStatusCode.OK, null));
      }
      // The network and access sections are added regardless of platform capabilities.
      var networkPage = new TaskModule(OPS.K(313665), OPS.K(316500),
        OPS.K(316537), null, networkConfirmation);
      networkPage.PushIndent(OPS.K(307920));
      result.Add(new PageResult(OPS.K(316500), networkPage.TransformText(), HttpStatusCode.OK, null));

      var accessPage = new TaskModule(OPS.K(313690), OPS.K(316604), OPS.K(316641), null, null);
      accessPage.PushIndent(OPS.K(307920));
      result.Add(new PageResult(OPS.K(316694), accessPage.TransformText(), HttpStatusCode.OK, null));

      return result.ToArray();
    }

    /// <summary>
    /// Receives an uploaded update file from a multipart request and stores it in the target path.
    /// </summary>
    /// <param name="context">The context.</param>
    /// <param name="targetPath">The target path.</param>
    /// <param name="createdFiles">Receives the paths of the files that were written.</param>
    /// <param name="statusCode">The resulting HTTP status code.</param>
    /// <param name="fileName">The uploaded file name.</param>
    /// <returns>A message describing the result.</returns>
    private static string ReceiveUpload(SympholightCore.Http.Core.HttpContext context, string targetPath, List<string> createdFiles, out int statusCode, out string fileName) {
      #region Local stuff
      // UploadState holds all progress for one upload, because the parser reports chunks through
      // callbacks rather than return values.
      var st = new UploadState {
        CreatedFiles = createdFiles,
        TargetPath = targetPath
      };

      // 500 is the default status, so every early return and every failure path reports an error;
      // only the success branch below sets 200.
      statusCode = 500;
      fileName = null;

      var stream = context.Request.InputStream;
      var parser = new StreamingMultipartFormDataParser(stream, Encoding.UTF8);
      st.FileName = null;
      st.Completed = false;
      st.BufferedLength = 0;
      // A failure to create the target directory returns the exception message with status 500
      // before the request body is read.
      if (!Directory.Exists(st.TargetPath)) {
        try {
          Directory.CreateDirectory(st.TargetPath);
        } catch (Exception ex) {
          return ex.Message;
        }
      }

      // The buffer starts with a capacity of 1 MiB, matching the flush threshold in OnFileChunk,
      // so it rarely needs to grow.
      st.Buffer = new MemoryStream(1024 * 1024);
      st.Error = null;
      // IsPlainFile, Unpack and OutputFile stay null until the first chunk arrives, so an upload
      // without a file part leaves Completed false.
      st.IsPlainFile = null;    // Decided by the first chunk's file extension.
      st.Unpack = null;
      st.OutputFile = null;
      parser.FileHandler += st.OnFileChunk;
      parser.StreamClosedHandler += st.OnStreamClosed;
      #endregion
      // Run drives OnFileChunk for each chunk and OnStreamClosed at the end; all writing happens
      // inside those callbacks.
      parser.Run();
      st.Buffer.Close();
      fileName = st.FileName;
      // A body that ended without a final flush is treated as incomplete even though no callback
      // set an error.
      if (!st.Completed && st.Error == null) {
        st.Error = OPS.K(316723);
      }
      if (st.Error == null) {
        statusCode = 200;
        return OPS.K(316776);
      }
      // Entries are combined with the target path before deletion; per-file failures are ignored,
      // so one locked file does not stop the rest from being removed.
      foreach (string createdFile in st.CreatedFiles) {
        try {
          File.Delete(Path.Combine(st.TargetPath, createdFile));
        } catch (Exception) {
        }
      }
      return st.Error;
    }

    /// <summary>
    /// Writes buffered archive data to disk, unpacking the contained files as needed.
    /// </summary>
    /// <param name="unpackState">The state required to write.</param>
    /// <param name="data">Data to persist.</param>
    /// <param name="unpackingList">The list of archived paths to keep.</param>
    /// <returns>An error string, or null.</returns>
    private static string WriteArchiveChunk(ManagementPage.UnpackState unpackState, Stream data, List<string> unpackingList) {
      try {
        // The first call for an archive reads the header and file table from the start of the
        // first flushed buffer. The whole table, 8 + 128 × count bytes, must be in that buffer.
        if (!unpackState.HeaderParsed) {
          // Determine the structure of the archived file.
          byte[] scratchBuffer = new byte[128];
          // The header is 8 bytes: a 32-bit marker at offset 0 and a 32-bit file count at offset
          // 4. Any other marker, a short read or a count outside 0–256 rejects the archive.
          int readLength = data.Read(scratchBuffer, 0, 8);
          const uint kArchiveMarker = 0x29456294;
          int numFiles = BitConverter.ToInt32(scratchBuffer, 4);
          if ((readLength != 8) || (BitConverter.ToUInt32(scratchBuffer, 0) != kArchiveMarker) || (numFiles < 0) || (numFiles > 256)) {
            return OPS.K(317038);
          }
          // Read in the file list.
          for (int fileIdx = 0; fileIdx < numFiles; fileIdx++) {
            // Each table entry is 128 bytes. A short read ends the unpack with the same message
            // ReceiveUpload uses for an incomplete upload.
            readLength = data.Read(scratchBuffer, 0, scratchBuffer.Length);
            if (readLength != scratchBuffer.Length) {
              return OPS.K(316723);
            }
            // Bytes 0–119 hold the UTF-8 name padded with NULs, which are trimmed off; bytes
            // 120–127 hold the file size as a 64-bit integer.
            string fileName = Encoding.UTF8.GetString(scratchBuffer, 0, 120).TrimEnd((char)0);
            // A name that is empty or resolves outside the target path rejects the whole archive
            // before any file is opened.
            if (ManagementPage.ResolveInTarget(unpackState.TargetPath, fileName) == null) {
              return OPS.K(317038);
            }
            long fileSize = BitConverter.ToInt64(scratchBuffer, 120);
            unpackState.Entries.Enqueue(new Tuple<string, long>(fileName, fileSize));
            // Names are recorded in the caller's list as soon as the table is read, so
            // ReceiveUpload will also try to delete files that were never written.
            unpackingList.Add(fileName);
          }
          unpackState.HeaderParsed = true;
          // The recursive call writes file data that follows the table in this same buffer.
          return WriteArchiveChunk(unpackState, data, unpackingList);
        } else {
          // Once every listed file is complete, any further bytes are ignored without error.
          if (unpackState.Entries.Count == 0) {
            return null;
          }
          // The next queued entry's file is opened on demand and stays open across buffers until
          // its declared size is reached.
          if (unpackState.Output == null) {
            unpackState.Output = new FileStream(Path.Combine(unpackState.TargetPath, unpackState.Entries.Peek().Item1), FileMode.Create, FileAccess.Write);
            unpackState.WrittenLength = 0;
          }
          var currentFileLength = unpackState.Entries.Peek().Item2;
          var remainingBytes = data.Length - data.Position;
          // Example: size 10, already written 4, 20 bytes left. 4 + 20 > 10, so the else branch
          // writes 6 bytes, closes the file and recurses with the remaining 14 for the next entry.
          if ((unpackState.WrittenLength + remainingBytes) <= currentFileLength) {
            data.CopyTo(unpackState.Output);
            unpackState.WrittenLength += remainingBytes;
            if (unpackState.WrittenLength == currentFileLength) {
              unpackState.Output.Dispose();
              unpackState.Output = null;
              unpackState.Entries.Dequeue();
            }
          } else {
            // The byte count always fits in int here: it is less than the remaining buffer length,
            // which the 1 MiB flush threshold keeps small.
            var midFileBytes = new byte[currentFileLength - unpackState.WrittenLength];
            data.Read(midFileBytes, 0, midFileBytes.Length);
            unpackState.Output.Write(midFileBytes, 0, midFileBytes.Length);
            unpackState.WrittenLength = currentFileLength;
            unpackState.Output.Dispose();
            unpackState.Output = null;
            unpackState.Entries.Dequeue();
            return WriteArchiveChunk(unpackState, data, unpackingList);
          }
          return null;
        }
      } catch (Exception ex) {
        // Any I/O exception becomes the returned message, which UploadState stores as its error.
        return ex.Message;
      }
    }
    /// <summary>
    /// Resolves a file name against the target path, requiring the result to stay inside it.
    /// </summary>
    /// <param name="targetPath">The target path.</param>
    /// <param name="name">The file name.</param>
    /// <returns>The full path, or null if it lies outside the target path.</returns>
    private static string ResolveInTarget(string targetPath, string name) {
      if (string.IsNullOrEmpty(name)) {
        return null;
      }
      // Trimming then appending one separator gives a base that always ends in exactly one
      // separator; an empty target path means the current directory.
      string baseFull = Path.GetFullPath(string.IsNullOrEmpty(targetPath) ? "." : targetPath)
        .TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
      string full = Path.GetFullPath(Path.Combine(baseFull, name));
      // Example with base "/data/up/": "a.bin" gives "/data/up/a.bin" and passes. "../x" gives
      // "/data/x" and fails. "." gives "/data/up", which lacks the separator and fails. An
      // absolute name replaces the base in Path.Combine and fails unless it lies inside it.
      return full.StartsWith(baseFull, StringComparison.Ordinal) && full.Length > baseFull.Length ? full : null;
    }
    /// <summary>
    /// Restarts this instance after a short delay.
    /// </summary>
    private void DelayedRestart() {
      // The platform action starts one second after the delegate is invoked.
      Thread.Sleep(1000);
      this.platform.Restart();
    }
    /// <summary>
    /// Powers off this instance after a short delay.
    /// </summary>
    private void DelayedPowerOff() {
      Thread.Sleep(1000);
      this.platform.PowerOff();
    }
    /// <summary>
    /// Triggers the platform update after a short delay.
    /// </summary>
    private void DelayedUpdate() {
      Thread.Sleep(1000);
      this.platform.TriggerUpdate();
    }
    /// <summary>
    /// Resets the platform after a short delay.
    /// </summary>
    private void DelayedReset() {
      Thread.Sleep(1000);
      this.platform.Reset();
    }

    /// <summary>
    /// State to help with archive extraction.
    /// </summary>
    private sealed class UnpackState {
      /// <summary>
      /// Creates a new state object.
      /// </summary>
      public UnpackState() {
      }
      /// <summary>
      /// Where to unpack to.
      /// </summary>
      public string TargetPath;
      /// <summary>
      /// The archived files still to write, with their lengths.
      /// </summary>
      public readonly Queue<Tuple<string, long>> Entries = new Queue<Tuple<string, long>>();
      /// <summary>
      /// Header parsed? Or not.
      /// </summary>
      public bool HeaderParsed;
      /// <summary>
      /// The number of bytes written to the current file.
      /// </summary>
      public long WrittenLength;
      /// <summary>
      /// The file currently being written.
      /// </summary>
      public FileStream Output;
    }
    /// <summary>
    /// State of an upload being received.
    /// </summary>
    private sealed class UploadState {
      /// <summary>
      /// Holds the name from the latest chunk; ReceiveUpload reports it as the file name.
      /// </summary>
      public string FileName;
      public string Error;
      /// <summary>
      /// Null until the first chunk; then true for a plain file, false for an archive to unpack.
      /// </summary>
      public bool? IsPlainFile;
      public List<string> CreatedFiles;
      public FileStream OutputFile;
      public string TargetPath;
      /// <summary>
      /// Set only for archive uploads; OutputFile is set only for plain uploads, so at most one of
      /// them is non-null.
      /// </summary>
      public ManagementPage.UnpackState Unpack;
      /// <summary>
      /// Bytes held in Buffer since the last flush; the buffer is written out before it would
      /// exceed 1 MiB.
      /// </summary>
      public long BufferedLength;
      public MemoryStream Buffer;
      public bool Completed;
      internal void OnFileChunk(string key, string filename, string contentType, string contentDisposition, byte[] bytes, int len) {
        this.FileName = filename;
        // After the first error, later chunks are dropped but still update FileName.
        if (this.Error != null) {
          return;
        }
        if (!this.IsPlainFile.HasValue) {
          // The first chunk's extension decides the mode for the whole upload; it is compared
          // case-insensitively.
          this.IsPlainFile = Path.GetExtension(filename).ToLowerInvariant() != OPS.K(369021);
          if (this.IsPlainFile.Value) {
            // Only the file name part is used, so any directory in the client-supplied name is
            // dropped before ResolveInTarget.
            string plainName = Path.GetFileName(filename);
            string outputPath = ManagementPage.ResolveInTarget(this.TargetPath, plainName);
            if (outputPath == null) {
              this.Error = "Invalid file name.";
              return;
            }
            // The name is recorded before the file is created, so a later failure still leads to
            // its deletion.
            this.CreatedFiles.Add(plainName);
            this.OutputFile = new FileStream(outputPath, FileMode.Create, FileAccess.Write);
          } else {
            this.Unpack = new ManagementPage.UnpackState { TargetPath = this.TargetPath };
          }
        }
        // Example: 1,000,000 bytes buffered and a 100,000-byte chunk exceed 1,048,576, so the
        // buffer is written out first and then holds just the new chunk.
        if ((this.BufferedLength + len) > (1024 * 1024)) {
          this.Buffer.Position = 0;
          if (this.OutputFile != null) {
            try {
              this.Buffer.CopyTo(this.OutputFile);
            } catch (Exception ex) {
              this.Error = ex.Message;
            }
          } else if (this.Unpack != null) {
            // WriteArchiveChunk returns null on success, so a successful flush also clears Error;
            // an earlier error would already have returned above.
            this.Error = ManagementPage.WriteArchiveChunk(this.Unpack, this.Buffer, this.CreatedFiles);
          }
          // Resetting both position and length empties the buffer while keeping its allocated
          // capacity.
          this.Buffer.Position = 0;
          this.Buffer.SetLength(0);
          this.BufferedLength = 0;
        }
        this.BufferedLength += len;
        this.Buffer.Write(bytes, 0, len);
      }
      internal void OnStreamClosed() {
        if (this.Error != null) {
          return;
        }
        // The final flush writes whatever the last threshold left behind.
        this.Buffer.Position = 0;
        if (this.OutputFile != null) {
          try {
            this.Buffer.CopyTo(this.OutputFile);
          } catch (Exception ex) {
            this.Error = ex.Message;
          }
          // Completed is set even if the last copy failed; ReceiveUpload checks Error first, so
          // such an upload still counts as failed.
          this.OutputFile.Dispose();
          this.OutputFile = null;
          this.Completed = true;
        } else if (this.Unpack != null) {
          this.Error = ManagementPage.WriteArchiveChunk(this.Unpack, this.Buffer, this.CreatedFiles);
          // An archive counts as complete only if its header was read and every listed file
          // reached its declared size. A truncated archive therefore reports the incomplete-upload
          // message.
          this.Completed = this.Unpack.HeaderParsed && this.Unpack.Entries.Count == 0;
          if (this.Unpack.Output != null) {
            this.Unpack.Output.Dispose();
            this.Unpack.Output = null;
          }
        }
      }
    }
  }
}
