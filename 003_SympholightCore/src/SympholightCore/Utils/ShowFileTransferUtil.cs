/*
 * Uploads a show, a media library built for it, the media files the server asks for, and a fixture
 * library to a remote server as HTTP multipart POSTs, and reports progress and outcome through
 * events. A public upload call fills shared fields (show stream, fixture library stream, media
 * library, optional zip) on the caller's thread, then starts a background thread running DoUploads
 * and a 200 ms timer running ExecuteUpload. DoUploads sends the media library first and reads back
 * a list of ids. It queues and uploads the matching files, then sends the fixture library and the
 * show. The upload thread records failure in mImportErrorMessage and success in mTransferComplete;
 * the timer polls them and raises the matching event through the synchronization target. Each exit
 * of DoUploads ends in CleanupResources, and the two validation methods check media videos with
 * CoreSVideoValidation.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Torverex.Base.Events;
using Torverex.Content.MediaLibrary;
using Torverex.Contracts.Content;
using Torverex.Contracts.Internal.Content;
using Torverex.Contracts.Internal.ShowManagement.Persistence;
using Torverex.Contracts.Internal.Threading;
using Torverex.Scripting.Compatibility;
using Ionic.Zip;

namespace SympholightCore.Utils {
	public class ShowFileTransferUtil : IShowFileTransferUtil {
		#region Private Fields

		/// <summary>
		/// Maps a file name to the item's display name and either a ZipEntry or an open FileStream.
		/// DoUploads fills it from the server's id list and removes entries as they are sent;
		/// CleanupResources disposes any streams still in it.
		/// </summary>
		private readonly Dictionary<string, Tuple<string, object>> _transferringFiles;
		private readonly MediaManager _mediaManager;

		private readonly ISynchronizationTarget _synchronizationTarget;
		private readonly IShowFileManager _showFileManager;

		/// <summary>
		/// Volatile because the upload thread writes it and the timer callback reads it.
		/// </summary>
		private volatile bool mTransferComplete;

		private Timer mTransferProgressTimer;
		/// <summary>
		/// Stays null when setup built no library, and then DoUploads skips the whole media phase.
		/// </summary>
		private MediaLibraryXml mMediaLibrary;

		private Stream mShowStream;
		private Stream mFixtureLibraryStream;

		private Thread mUploadThread;

		/// <summary>
		/// Non-null only while a packed show file is open; DoUploads then reads media from zip
		/// entries instead of the local library folder.
		/// </summary>
		private ZipFile mShowZip;
		private Stream mShowFileStream;

		private IPAddress mIpAddress;
		private int mPort;

		/// <summary>
		/// Numerator of the progress ratio; HttpMultipartUploadFile increments it by ref chunk by
		/// chunk.
		/// </summary>
		private long mSuccessfullyTransfered;
		/// <summary>
		/// Starts at 1 rather than 0 so the division in ExecuteUpload cannot divide by zero before
		/// the real total is known; CleanupResources resets it to 1.
		/// </summary>
		private long mBytesToTransfer = 1;
		/// <summary>
		/// Set by Cancel and also by CleanupResources, so it reads true after any finished or
		/// failed transfer until the next upload resets it.
		/// </summary>
		private bool mCanceled;

		private string mUserName;
		private string mPassword;
		private string mShowName;
		private string _ProgressDescription;
		/// <summary>
		/// Written by the upload thread on failure, then read and cleared by the timer callback.
		/// </summary>
		private string mImportErrorMessage;

		private double _Progress;

		/// <summary>
		/// Chooses which of two texts goes into the show upload URL.
		/// </summary>
		private bool _LoadShow;

		#endregion Private Fields

		#region Public Constructors

		public ShowFileTransferUtil(ISynchronizationTarget synchronizationTarget, IShowFileManager showFileManager, MediaManager mediaManager) {
			_synchronizationTarget = synchronizationTarget;
			_showFileManager = showFileManager;
			_mediaManager = mediaManager;

			_transferringFiles = new Dictionary<string, Tuple<string, object>>();
		}

		#endregion Public Constructors

		#region Public Properties

		public bool IsUploading {
			// DoUploads nulls the field before finishing, so this turns false once the thread is
			// done, even before it fully exits.
			get { return mUploadThread is { IsAlive: true }; }
		}

		public double Progress {
			get { return _Progress; }
			private set {
				// Skips the event when the value is unchanged, so a timer tick with no new bytes
				// raises nothing.
				if (_Progress.Equals(value))
					return;
				_Progress = value;
				ProgressChanged?.Invoke(this, new DataEventArgs<double>(_Progress));
			}
		}

		public string ProgressDescription {
			get { return _ProgressDescription; }
			private set {
				// A null current value never matches, so assigning null while already null still
				// raises the event.
				if (_ProgressDescription != null && _ProgressDescription.Equals(value))
					return;
				_ProgressDescription = value;
				ProgressDescriptionChanged?.Invoke(this, new DataEventArgs<string>(_ProgressDescription));
			}
		}

		#endregion Public Properties

		#region Public Events

		public event EventHandler ShowTransferStarted;
		public event EventHandler ShowTransferSuccess;
		public event MessageEventHandler ShowTransferFailed;
		public event EventHandler ShowTransferCanceled;
		public event DataEventHandler<double> ProgressChanged;
		public event DataEventHandler<string> ProgressDescriptionChanged;

		#endregion Public Events

		#region Public Methods

		public void UploadCurrentShow(IPAddress ip, int port, string userName, string password, bool loadShow = true) {
			// Passes useSesPath true: the media library is built from the show manager's used
			// items, and the ending of ShowName picks the setup route.
			UploadShowFile(ip, port, userName, password, true, _showFileManager.ShowName, loadShow);
		}

		public void UploadShowFile(IPAddress ip, int port, string userName, string password, string showFilePath, bool loadShow = true) {
			// useSesPath false: both the show and its media library come from the given file.
			UploadShowFile(ip, port, userName, password, false, showFilePath, loadShow);
		}

		public void Cancel() {
			// The upload thread checks this flag between chunks and between files, so it stops at
			// its next check.
			mCanceled = true;
			ProgressDescription = A.OPS.K(147450);
			if (mUploadThread != null) {
				// Waits up to two seconds for the thread to wind down before forcing it.
				var uploadThreadStopped = mUploadThread.Join(2000);
				if (!uploadThreadStopped)
					mUploadThread.Abort();
			}
		}

		public bool IsCurrentShowCoreSCompatible(out string errorMessage) {
			// Validator exists only for this call; IsMediaItemCoreSValid reads it through the
			// field.
			_coreSVideoValidation = new CoreSVideoValidation(true);
			errorMessage = A.OPS.K(147477) + Environment.NewLine + A.OPS.K(147586) + Environment.NewLine + Environment.NewLine;

			var usedMediaItems = _showFileManager.GetUsedMediaItems();
			var result = true;

			foreach (var mediaItem in usedMediaItems)
				result &= IsMediaItemCoreSValid(mediaItem, ref errorMessage);

			_coreSVideoValidation = null;

			return result;
		}

		/// <summary>
		/// Returns true at once for paths without the packed-file ending, and also when the zip has
		/// no media library entry.
		/// </summary>
		public bool IsShowFileCoreSCompatible(string showFilePath, out string errorMessage) {
			errorMessage = A.OPS.K(147477) + Environment.NewLine + A.OPS.K(147586) + Environment.NewLine + Environment.NewLine;

			_coreSVideoValidation = new CoreSVideoValidation(true);

			if (showFilePath.ToLowerInvariant().EndsWith(A.OPS.K(147699), StringComparison.Ordinal) is false) {
				return true;
			}

			// This opens the file and zip into the shared fields, which CleanupResources releases
			// before this method returns.
			try {
				// SetupForShowFile throws when the file is missing or has no show entry; that
				// exception leaves this method after the finally block runs.
				SetupForShowFile(showFilePath, false);
				var mediaLibraryEntry = GetEntryByName(mShowZip, A.OPS.K(147708));

				if (mediaLibraryEntry is null)
					return true;

				var mediaLibraryValid = true;
				try {
					using (var mlStream = mediaLibraryEntry.OpenReader()) {
						var ml = MediaLibraryXml.FromXml(mlStream);
						foreach (var child in ml.Elements)
							mediaLibraryValid &= IsMediaItemCoreSValid(child, ref errorMessage);
					}
				}
				catch (Exception) { }

				_coreSVideoValidation = null;

				return mediaLibraryValid;
			}
			finally {
				CleanupResources();
			}
		}

		#endregion Public Methods

		#region Private Methods

		/// <summary>
		/// Adds one line of error text for every video it meets, valid or not. An invalid video
		/// returns false without visiting its children; any other item's result is the AND of all
		/// its children.
		/// </summary>
		private bool IsMediaItemCoreSValid(IMediaLibraryItemInternal mediaItem, ref string error) {
			var isVideo = mediaItem as IMediaLibraryVideoItemInternal;

			if (isVideo is not null) {
				error += string.Format(A.OPS.K(147741), mediaItem.DisplayName, isVideo.EncodedWidth, isVideo.EncodedHeight, Environment.NewLine);

				if (!_coreSVideoValidation.IsEncodingValid(isVideo, out _))
					return false;
			}

			var childrenValid = true;
			foreach (var child in mediaItem.Children)
				childrenValid &= IsMediaItemCoreSValid(child, ref error);

			return childrenValid;
		}

		/// <summary>
		/// Copies only the used items plus the chain of ancestors above each one. A null item or a
		/// category other than Image or Video makes the whole result null. The map holds one copy
		/// per input node, so each node is copied at most once.
		/// </summary>
		private MediaLibraryXml CreatePruneMediaLibrary(IEnumerable<IMediaLibraryImageItemInternal> usedMediaItems) {
			if (usedMediaItems == null)
				throw new ArgumentNullException(A.OPS.K(147780));

			var outputLibrary = new MediaLibraryXml();

			var pruneReferenceMap = new Dictionary<IMediaLibraryItemInternal, IMediaLibraryItemInternal>();

			foreach (var mediaItem in usedMediaItems) {
				if (mediaItem == null)
					return null;

				// A used item listed twice is copied once.
				if (pruneReferenceMap.ContainsKey(mediaItem))
					continue;

				IMediaLibraryItemInternal outputItem = null;

				switch (mediaItem.Category) {
					case MediaFileType.Image: {
						outputItem = new MediaLibraryImageItem {
							ItemType = MediaTopologyType.Item,
							Category = mediaItem.Category,
							DisplayName = mediaItem.DisplayName,
							Id = mediaItem.Id,
							Hash = mediaItem.Hash,
							Width = mediaItem.Width,
							Height = mediaItem.Height,
							OriginalFilePath = mediaItem.OriginalFilePath,
							ThumbnailPath = mediaItem.ThumbnailPath,
							TranscodedFilePath = mediaItem.TranscodedFilePath,
						};
						break;
					}
					case MediaFileType.Video: {
						if (mediaItem is IMediaLibraryVideoItemInternal video) {
							outputItem = new MediaLibraryVideoItem {
								ItemType = MediaTopologyType.Item,
								Category = video.Category,
								DisplayName = video.DisplayName,
								Id = video.Id,
								Hash = video.Hash,
								Width = video.Width,
								Height = video.Height,
								OriginalFilePath = video.OriginalFilePath,
								ThumbnailPath = video.ThumbnailPath,
								TranscodedFilePath = video.TranscodedFilePath,
								EncodedWidth = video.EncodedWidth,
								EncodedHeight = video.EncodedHeight,
								Framerate = video.Framerate,
								Duration = video.Duration
							};
						}
						break;
					}
				}

				if (outputItem == null)
					return null;

				//Add the item but not the parent relation -- Reference Parent instead
				pruneReferenceMap.Add(mediaItem, outputItem);

				//Consume Parents
				var outputChild = outputItem;
				IMediaLibraryItemInternal inputParent = mediaItem.Parent;
				// Example: used items A and B both sit in folder F under root R. A creates A', F'
				// and R', with A' in F' and F' in R'. B creates B' and adds it to the existing F';
				// F' is already in R', so it is not added twice.
				while (inputParent != null) {
					IMediaLibraryItemInternal outputParent;
					if (!pruneReferenceMap.TryGetValue(inputParent, out outputParent)) {
						outputParent = new MediaLibraryItem {
							ItemType = inputParent.ItemType,
							Category = inputParent.Category,
							DisplayName = inputParent.DisplayName,
							Id = inputParent.Id,
							Children = new List<IMediaLibraryItemInternal>()
						};
						pruneReferenceMap.Add(inputParent, outputParent);
					}

					if (!outputParent.Children.Contains(outputChild))
						outputParent.AddChild(outputChild);

					outputChild = outputParent;
					inputParent = inputParent.Parent;
				}
			}

			//Re-index Roots
			outputLibrary.Elements = new List<IMediaLibraryItemInternal>(pruneReferenceMap.Values.Where(item => item.ItemType == MediaTopologyType.Root));

			//Produce output library
			foreach (var item in pruneReferenceMap.Values.Where(item => item is IMediaLibraryImageItemInternal).Cast<IMediaLibraryImageItemInternal>()) {
				//Produce just the filenames to preserve the exact directory structure on both sides with hard-coded relative paths
				var thumbnail = new FileInfo(item.ThumbnailPath);
				var transcoded = new FileInfo(item.TranscodedFilePath);
				item.ThumbnailPath = thumbnail.Name;
				item.TranscodedFilePath = transcoded.Name;
			}

			return outputLibrary;
		}

		/// <summary>
		/// This runs every 200 ms on a timer thread. A server error wins over completion, and
		/// completion wins over cancel. After an error the timer is disposed, like on the other
		/// two outcomes.
		/// </summary>
		private void ExecuteUpload(object state) {
			//It is necessary to update this on the UI thread synchronously or its possible to
			//overwrite the "default" (detailed) description before it can be captured
			ProgressDescription ??= A.OPS.K(147801);
			// Progress is kept in hundredths of a percent with integer division: 2,500 of 10,000
			// bytes gives 2500 * 10000 / 10000 = 2500, shown as 25.00.
			var currentProgress = mSuccessfullyTransfered * 10000 / mBytesToTransfer;
			_synchronizationTarget.ExecuteSynchronized(() => Progress = currentProgress / 100.0);

			//This is initialized with the error message from the server
			if (mImportErrorMessage is not null) {
				var error = mImportErrorMessage;
				// Cleared before dispatch so the lambda keeps its own copy and no later tick
				// reports the same error again.
				mImportErrorMessage = null;
				_synchronizationTarget.ExecuteSynchronized((() => ShowTransferFailed?.Invoke(this, new MessageEventAgrs(error))));
				mTransferProgressTimer?.Dispose();
				mTransferProgressTimer = null;
				return;
			}

			if (mTransferComplete) {
				//It is necessary to update this on the UI thread synchronously or its possible to
				//overwrite the success description before it appears
				_synchronizationTarget.ExecuteSynchronized((() => ShowTransferSuccess?.Invoke(this, EventArgs.Empty)));
				mTransferProgressTimer?.Dispose();
				mTransferProgressTimer = null;
				return;
			}

			// CleanupResources sets mCanceled on every path, including failures; the error branch
			// above stops the timer, so a failure is not also reported as canceled.
			if (mCanceled) {
				_synchronizationTarget.ExecuteSynchronized(() => ShowTransferCanceled?.Invoke(this, EventArgs.Empty));
				mTransferProgressTimer?.Dispose();
				mTransferProgressTimer = null;
			}
		}

		private void UploadShowFile(IPAddress ip, int port, string userName, string password, bool useSesPath, string showFilePath, bool loadShow) {
			// A second call while the upload thread is alive is ignored without any event.
			if (IsUploading)
				return;

			_LoadShow = loadShow;

			mIpAddress = ip;
			mPort = port;

			mCanceled = false;
			mTransferComplete = false;

			mUserName = userName;
			mPassword = password;

			// Raised on the caller's thread, before setup, so a failed setup still follows a
			// started event.
			ShowTransferStarted?.Invoke(this, EventArgs.Empty);

			Progress = 0;

			try {
				// Only a rooted path gives a name; otherwise mShowName stays null and the show
				// upload falls back to a default name.
				if (!string.IsNullOrEmpty(showFilePath) && Path.IsPathRooted(showFilePath))
					mShowName = new FileInfo(showFilePath).Name;

				if (showFilePath == null || showFilePath.ToLowerInvariant().EndsWith(A.OPS.K(147844), StringComparison.Ordinal))
					SetupForCurrentShow(showFilePath, useSesPath);
				else if (showFilePath.ToLowerInvariant().EndsWith(A.OPS.K(147699), StringComparison.Ordinal))
					SetupForShowFile(showFilePath, useSesPath);
				else
					throw new InvalidOperationException(A.OPS.K(147934));

				if (mShowName != null)
					mShowName = mShowName.Substring(0, mShowName.LastIndexOf(A.OPS.K(7788), StringComparison.Ordinal)) + A.OPS.K(147844);

				mUploadThread = new Thread(DoUploads);
				mUploadThread.Start();
				
				// Started after the thread; the first tick runs at once, then every 200 ms.
				mTransferProgressTimer = new Timer(ExecuteUpload);
				mTransferProgressTimer.Change(0, 200);
			}
			catch (Exception ex) {
				// Setup failures are reported directly on the caller's thread, not through the
				// timer.
				CleanupResources();
				ShowTransferFailed?.Invoke(this, new MessageEventAgrs(ex.Message));
			}
		}

		private void SetupForCurrentShow(string path, bool useSesPath) {
			// Without useSesPath no media library is built, so DoUploads skips the media phase.
			if (useSesPath)
				mMediaLibrary = CreatePruneMediaLibrary(true);

			mFixtureLibraryStream = _showFileManager.LibraryManager.GetFixtureLibrary();
			mShowStream = new MemoryStream();

			if (useSesPath) {
				// A false return aborts setup; the catch in UploadShowFile turns the exception
				// into a failed event.
				if (!_showFileManager.SaveToStream(mShowStream, false, false))
					throw new InvalidOperationException(A.OPS.K(147855));
			}
			else {
				mShowStream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read);
			}
		}

		private void SetupForShowFile(string path, bool useSesPath) {
			if (string.IsNullOrEmpty(path) || File.Exists(path) is false)
				throw new InvalidOperationException(A.OPS.K(147934));

			// The file and zip stay open for the whole transfer because media entries are streamed
			// out of the zip later.
			mShowFileStream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read);
			mShowZip = ZipFile.Read(mShowFileStream);
			// Must follow ZipFile.Read: the library and the fixture library are both read from
			// mShowZip.
			mMediaLibrary = CreatePruneMediaLibrary(useSesPath);

			mFixtureLibraryStream = _showFileManager.LibraryManager.GetFixtureLibrary(mShowZip);

			var show = GetEntryByName(mShowZip, A.OPS.K(147999));

			if (show == null)
				throw new InvalidOperationException(A.OPS.K(148018));

			mShowStream = new MemoryStream();

			// The show entry is copied fully into memory so its length is known for the progress
			// total.
			using (var showReader = show.OpenReader())
				showReader.CopyTo(mShowStream);
		}

		private MediaLibraryXml CreatePruneMediaLibrary(bool useSesPath) {
			// The current show gives a pruned library; otherwise the zip's own library entry is
			// parsed as it stands, without pruning.
			if (useSesPath) {
				var usedMediaItems = _showFileManager.GetUsedMediaItems();
				return CreatePruneMediaLibrary(usedMediaItems);
			}

			var mediaLibraryEntry = GetEntryByName(mShowZip, A.OPS.K(147708));

			if (mediaLibraryEntry == null)
				return null;

			MediaLibraryXml mediaLibrary;
			try {
				using (var mlStream = mediaLibraryEntry.OpenReader()) {
					mediaLibrary = MediaLibraryXml.FromXml(mlStream);
				}
			}
			catch (Exception) {
				// A library entry that fails to parse counts the same as a missing one.
				mediaLibrary = null;
			}
			return mediaLibrary;
		}

		private void DoUploads() {
			// Copies taken at the start so the rest of the method keeps its own references while
			// other code changes the fields.
			var localMediaLibrary = mMediaLibrary;
			var localShowStream = mShowStream;
			var localLibraryStream = mFixtureLibraryStream;

			if (localShowStream != null && localMediaLibrary != null) {
				ProgressDescription = A.OPS.K(148095);
				// Counters restart here; the library upload below counts into a local variable, so
				// it does not move the shared progress.
				mSuccessfullyTransfered = 0;
				mBytesToTransfer = 1;

				string response;
				using (var memoryStream = new MemoryStream()) {
					localMediaLibrary.SaveToXml(memoryStream);
					var bytesWritten = 0L;

					string Address;
					// IPv6 addresses get extra text around them before going into the URL; other
					// addresses use their plain string form.
					switch (mIpAddress.AddressFamily) {
						case AddressFamily.InterNetworkV6:
							Address = A.OPS.K(13710) + mIpAddress + A.OPS.K(54696);
							break;

						default:
							Address = mIpAddress.ToString();
							break;
					}

					// The same MemoryStream is read right after SaveToXml, which leaves its
					// position at the end; HttpMultipartUploadFile rewinds seekable streams first.
					if (!HttpMultipartUploadFile(string.Format(A.OPS.K(148192), Address, mPort), A.OPS.K(147708), memoryStream, A.OPS.K(148269), A.OPS.K(148278), ref bytesWritten, out response)) {
						mImportErrorMessage = string.IsNullOrEmpty(response) ? A.OPS.K(148295) : response;
						mUploadThread = null;
						CleanupResources();
						return;
					}
				}

				//Unlikely but uploads could have been cancelled here
				if (mCanceled) {
					mUploadThread = null;
					CleanupResources();
					return;
				}

				var reader = new StringReader(response);
				string line;

				// Reads the response line by line and stops at the first empty line; lines that
				// are not GUIDs, and ids that match no image item in the library, are skipped.
				while (!string.IsNullOrEmpty(line = reader.ReadLine())) {
					if (mCanceled) {
						mUploadThread = null;
						CleanupResources();
						return;
					}

					if (!Guid.TryParse(line, out Guid id))
						continue;

					if (MediaManager.FindById(localMediaLibrary, id) is not IMediaLibraryImageItemInternal imageLibraryItem)
						continue;

					// Names are looked up as stored in the library, either among zip entries or
					// under the media library root; the indexer overwrites rather than adds, so a
					// repeated name is queued once.
					if (mShowZip != null) {
						var thumbEntry = GetEntryByName(mShowZip, imageLibraryItem.ThumbnailPath);
						var transEntry = GetEntryByName(mShowZip, imageLibraryItem.TranscodedFilePath);
						if (thumbEntry is not null) {
							_transferringFiles[imageLibraryItem.ThumbnailPath] = new Tuple<string, object>(imageLibraryItem.DisplayName, thumbEntry);
						}
						if (transEntry is not null) {
							_transferringFiles[imageLibraryItem.TranscodedFilePath] = new Tuple<string, object>(imageLibraryItem.DisplayName, transEntry);
						}
						if (imageLibraryItem is IMediaLibraryVideoItemInternal) {
							// Video items may also have a companion file named by adding the text
							// for 148360 to the transcoded name; it is queued only when it exists.
							var companionName = imageLibraryItem.TranscodedFilePath + A.OPS.K(148360);
							var companionEntry = GetEntryByName(mShowZip, companionName);
							if (companionEntry is not null) {
								_transferringFiles[companionName] = new Tuple<string, object>(imageLibraryItem.DisplayName, companionEntry);
							}
						}
					}
					else {
						try {
							var thumbPath = Path.Combine(_mediaManager.LibraryRootPath, imageLibraryItem.ThumbnailPath);
							var transPath = Path.Combine(_mediaManager.LibraryRootPath, imageLibraryItem.TranscodedFilePath);

							if (File.Exists(thumbPath)) {
								_transferringFiles[imageLibraryItem.ThumbnailPath] = new Tuple<string, object>(
									imageLibraryItem.DisplayName, new FileStream(thumbPath, FileMode.Open, FileAccess.Read, FileShare.Read));
							}

							if (File.Exists(transPath))
								_transferringFiles[imageLibraryItem.TranscodedFilePath] = new Tuple<string, object>(
									imageLibraryItem.DisplayName, new FileStream(transPath, FileMode.Open, FileAccess.Read, FileShare.Read));

							if (imageLibraryItem is IMediaLibraryVideoItemInternal) {
								var companionName = imageLibraryItem.TranscodedFilePath + A.OPS.K(148360);
								var companionPath = Path.Combine(_mediaManager.LibraryRootPath, companionName);
								if (File.Exists(companionPath))
									_transferringFiles[companionName] = new Tuple<string, object>(
										imageLibraryItem.DisplayName, new FileStream(companionPath, FileMode.Open, FileAccess.Read, FileShare.Read));
							}
						}
						catch (Exception ex) {
							// Streams opened before the failure are already in the map, so
							// CleanupResources disposes them.
							mImportErrorMessage = ex.Message;
							mUploadThread = null;
							CleanupResources();
							return;
						}
					}
				}

				ProgressDescription = A.OPS.K(148369);
				// Total is the show length plus each queued file's size, using the uncompressed
				// size for zip entries because that is what gets read. Example: a 1,000-byte show
				// and files of 4,000 and 5,000 bytes give 10,000.
				mBytesToTransfer = localShowStream.Length;
				foreach (var value in _transferringFiles.Values) {
					var valueStream = value.Item2 as Stream;
					var entry = value.Item2 as ZipEntry;
					if (valueStream is not null)
						mBytesToTransfer += valueStream.Length;

					if (entry is not null)
						mBytesToTransfer += entry.UncompressedSize;
				}

				// Loops over a copy because each entry is removed from the shared map once sent,
				// so CleanupResources will not dispose it again.
				var filenamesToProcess = new Dictionary<string, Tuple<string, object>>(_transferringFiles);
				foreach (var entry in filenamesToProcess) {
					if (mCanceled) {
						mUploadThread = null;
						CleanupResources();
						return;
					}

					ProgressDescription = A.OPS.K(148424) + entry.Value.Item1;

					string Address;
					switch (mIpAddress.AddressFamily) {
						case AddressFamily.InterNetworkV6:
							Address = A.OPS.K(13710) + mIpAddress + A.OPS.K(54696);
							break;

						default:
							Address = mIpAddress.ToString();
							break;
					}

					// The shared total is passed by ref, so the timer sees it grow during each
					// file.
					var result = HttpMultipartUploadFile(string.Format(A.OPS.K(148451), Address, mPort), entry.Key, entry.Value.Item2, A.OPS.K(148269), A.OPS.K(148522), ref mSuccessfullyTransfered, out response);

					if (entry.Value.Item2 is Stream stream) {
						stream.Dispose();
					}
					_transferringFiles.Remove(entry.Key);

					if (!result) {
						mImportErrorMessage = string.IsNullOrEmpty(response) ? A.OPS.K(148571) : response;
						mUploadThread = null;
						CleanupResources();
						return;
					}
				}
			}

			if (mCanceled) {
				mUploadThread = null;
				CleanupResources();
				return;
			}

			// Skipped when no fixture library stream was obtained during setup.
			if (localLibraryStream != null) {
				ProgressDescription = A.OPS.K(148630);
				string response;

				string Address;
				switch (mIpAddress.AddressFamily) {
					case AddressFamily.InterNetworkV6:
						Address = A.OPS.K(13710) + mIpAddress + A.OPS.K(54696);
						break;

					default:
						Address = mIpAddress.ToString();
						break;
				}

				if (!HttpMultipartUploadFile(string.Format(A.OPS.K(148693), Address, mPort), A.OPS.K(148782), localLibraryStream, A.OPS.K(148269), A.OPS.K(148278), ref mSuccessfullyTransfered, out response)) {
					mImportErrorMessage = string.IsNullOrEmpty(response) ? A.OPS.K(148835) : response;
					mUploadThread = null;
					CleanupResources();
					return;
				}
			}

			ProgressDescription = A.OPS.K(148898);
			if (localShowStream != null) {
				var extension = _LoadShow ? A.OPS.K(148966) : A.OPS.K(148945);
				string response;

				string Address;
				switch (mIpAddress.AddressFamily) {
					case AddressFamily.InterNetworkV6:
						Address = A.OPS.K(13710) + mIpAddress + A.OPS.K(54696);
						break;

					default:
						Address = mIpAddress.ToString();
						break;
				}

				// Without a name from a rooted path, a default upload name is used.
				if (!HttpMultipartUploadFile(string.Format(A.OPS.K(148983), Address, mPort, extension), mShowName ?? A.OPS.K(149042), localShowStream, A.OPS.K(148269), A.OPS.K(148278), ref mSuccessfullyTransfered, out response)) {
					mImportErrorMessage = string.IsNullOrEmpty(response) ? A.OPS.K(148835) : response;
					mUploadThread = null;
					CleanupResources();
					return;
				}
			}

			// Forces progress to exactly 100% before success is flagged.
			mSuccessfullyTransfered = mBytesToTransfer;
			ProgressDescription = A.OPS.K(149081);

			mUploadThread = null;
			// Must be set before CleanupResources, which keeps progress and description only for a
			// completed transfer, and so the timer reports success rather than cancel.
			mTransferComplete = true;
			CleanupResources();
		}

		/// <summary>
		/// Linear, case-insensitive search; the first match wins, and a null zip or no match gives
		/// null.
		/// </summary>
		private static ZipEntry GetEntryByName(ZipFile zip, string name) {
			if (zip is not null) {
				for (var i = 0; i < zip.Count; i++) {
					var entry = zip[i];
					if (string.Equals(entry.FileName, name, StringComparison.InvariantCultureIgnoreCase))
						return entry;
				}
			}
			return null;
		}

		/// <summary>
		/// Sends one form part and returns true with the response body, or false with the server's
		/// error body, an empty string, or an exception message. An upload that is neither a Stream
		/// nor a ZipEntry returns false with a null response.
		/// </summary>
		private bool HttpMultipartUploadFile(string url, string filename, object upload, string userFieldName, string importFieldName, ref long totalBytesRead, out string response) {
			try {
				var inputStream = upload as Stream;
				var zipEntry = upload as ZipEntry;
				if (inputStream is null && zipEntry is null) {
					response = null;
					return false;
				}

				// Built from the current tick count, so requests made at different times get
				// different boundaries.
				var formDataBoundary = A.OPS.K(149174) + DateTime.Now.Ticks.ToString(A.OPS.K(149229));
				var boundaryBytes = Encoding.ASCII.GetBytes(A.OPS.K(149232) + formDataBoundary + A.OPS.K(149237));
				var request = WebRequest.CreateHttp(url);
				request.ContentType = A.OPS.K(149242) + formDataBoundary;
				request.Method = A.OPS.K(149303);
				request.KeepAlive = true;
				request.Credentials = CredentialCache.DefaultCredentials;
				// Credentials go in a header built from the user name and password joined by a
				// separator text and Base64-encoded as UTF-8.
				request.Headers.Add(A.OPS.K(149312), A.OPS.K(149339) + Convert.ToBase64String(Encoding.UTF8.GetBytes(mUserName + A.OPS.K(79664) + mPassword)));

				var buffer = new byte[65536];

				if (zipEntry is not null)
					inputStream = zipEntry.OpenReader();

				// Rewinds seekable streams that were just written or read earlier; unseekable ones
				// are read from where they stand.
				if (inputStream.CanSeek)
					inputStream.Seek(0, SeekOrigin.Begin);

				int bytesRead;
				var fileSize = inputStream.Length;
				var minBandwidth = 1048576;
				// At least 600 seconds, plus one second per MiB beyond that: a 2 GiB file gives
				// 2,048 seconds, so 2,048,000 ms.
				request.Timeout = Math.Max(600, (int)(fileSize / minBandwidth)) * 1000;

				var requestStream = request.GetRequestStream();
				requestStream.Write(boundaryBytes, 0, boundaryBytes.Length);

				var formDataTemplate = A.OPS.K(149352) + userFieldName + A.OPS.K(149429) + filename + A.OPS.K(149456) + importFieldName + A.OPS.K(149491);
				var formItem = Encoding.UTF8.GetBytes(formDataTemplate);
				requestStream.Write(formItem, 0, formItem.Length);

				while ((bytesRead = inputStream.Read(buffer, 0, buffer.Length)) != 0) {
					// On cancel the request is aborted and the shared resources are released from
					// inside the upload thread. CleanupResources does not join or abort the
					// thread it runs on.
					if (mCanceled) {
						// Only a reader opened here from a zip entry is disposed; a stream passed
						// in stays with the caller.
						if (zipEntry is not null)
							inputStream.Dispose();
						request.Abort();
						response = string.Empty;
						CleanupResources();
						return false;
					}

					requestStream.Write(buffer, 0, bytesRead);
					totalBytesRead += bytesRead;
				}
				if (zipEntry is not null)
					inputStream.Dispose();

				var footer = Encoding.ASCII.GetBytes(A.OPS.K(149500) + formDataBoundary + A.OPS.K(149509));
				requestStream.Write(footer, 0, footer.Length);
				requestStream.Close();

				ProgressDescription = A.OPS.K(149518);
				// response
				try {
					// Any response without a WebException counts as success, and its body becomes
					// the response.
					using var httpResponse = request.GetResponse();
					using var httpStream = httpResponse.GetResponseStream();
					if (httpStream is not null) {
						using var inputReader = new StreamReader(httpStream, Encoding.UTF8, false, 8192, true);
						response = inputReader.ReadToEnd();
					}
					else response = string.Empty;

					httpResponse.Close();

					return true;
				}
				catch (WebException ex) {
					// HTTP error statuses still carry a body, which becomes the error message; a
					// body containing the text for 149579 is replaced by a fixed message. With no
					// response at all the result is empty, and callers replace it with their own
					// default.
					using var httpResponse = ex.Response;
					using var httpStream = httpResponse?.GetResponseStream();
					if (httpStream is not null) {
						using var inputReader = new StreamReader(httpStream, Encoding.UTF8, false, 8192, true);
						response = inputReader.ReadToEnd();

						if (response.Contains(A.OPS.K(149579)))
							response = A.OPS.K(149604);
					}
					else {
						response = string.Empty;
					}
					httpResponse?.Close();
					return false;
				}
			}
			catch (Exception ex) {
				// Any other failure, including setup of the request, returns false with the
				// exception message.
				response = ex.Message;
				return false;
			}
		}

		private void CleanupResources() {
			// Set first so an upload loop still running stops at its next check.
			mCanceled = true;

			var fileUploadThread = mUploadThread;
			// Called on the upload thread itself, it skips the wait, since a thread cannot join
			// itself.
			if (fileUploadThread != null && fileUploadThread != Thread.CurrentThread) {
				ProgressDescription = A.OPS.K(147450);
				var fileUploadThreadStopped = fileUploadThread.Join(2000);
				if (!fileUploadThreadStopped)
					fileUploadThread.Abort();
			}
			mUploadThread = null;

			foreach (var value in _transferringFiles.Values) {
				if (value.Item2 is Stream stream) {
					stream.Dispose();
				}
			}
			_transferringFiles.Clear();

			if (mShowStream != null) {
				mShowStream.Dispose();
				// Each field is nulled after disposal, so a later call finds nothing left to
				// dispose.
				mShowStream = null;
			}

			if (mFixtureLibraryStream != null) {
				mFixtureLibraryStream.Dispose();
				mFixtureLibraryStream = null;
			}

			mShowName = null;
			mMediaLibrary = null;

			if (mShowZip != null) {
				mShowZip.Dispose();
				mShowZip = null;
			}

			mShowFileStream?.Dispose();
			mShowFileStream = null;

			// reset status information
			if (!mTransferComplete) {
				ProgressDescription = null;
				mSuccessfullyTransfered = 0;
				mBytesToTransfer = 1;
			}
		}

		#endregion Private Methods
		/// <summary>
		/// Non-null only during a validation call, where IsMediaItemCoreSValid reads it.
		/// </summary>
		private CoreSVideoValidation _coreSVideoValidation;
	}
}
