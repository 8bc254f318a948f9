using System;
using System.Net;
using Torverex.Base.Events;

namespace SympholightCore.Utils
{
    /// <summary>
    /// Contract for sending a show to a remote CoreS, addressed by IP, port and credentials. The
    /// upload methods return void, so their outcome reaches callers only through the Started,
    /// Success, Failed and Canceled events, with progress events in between. The compatibility
    /// checks are separate calls to make beforehand; they report through the return value and
    /// errorMessage. Both uploads default loadShow to true.
    /// </summary>
    public interface IShowFileTransferUtil
    {
        /// <summary>
        /// Is it currently Uploadin
        /// </summary>
        bool IsUploading { get; }

        /// <summary>
        /// If Uploading, what is the current progress
        /// </summary>
        string ProgressDescription { get; }

        /// <summary>
        /// Show transfer has started
        /// </summary>
        event EventHandler ShowTransferStarted;

        /// <summary>
        /// Show transfer was successful
        /// </summary>
        event EventHandler ShowTransferSuccess;

        /// <summary>
        /// Show transfer failed.
        /// </summary>
        event MessageEventHandler ShowTransferFailed;

        /// <summary>
        /// Show transfer was canceled
        /// </summary>
        event EventHandler ShowTransferCanceled;

        /// <summary>
        /// The progress was changed
        /// </summary>
        event DataEventHandler<double> ProgressChanged;

        /// <summary>
        /// The progress description has changed
        /// </summary>
        event DataEventHandler<string> ProgressDescriptionChanged;

        /// <summary>
        /// Upload the current show
        /// Current show is the show already loaded in this CoreS
        /// </summary>
        void UploadCurrentShow(IPAddress ip, int port, string userName, string password, bool loadShow = true);

        /// <summary>
        /// Upload a showfile from a path
        /// </summary>
        void UploadShowFile(IPAddress ip, int port, string userName, string password, string showFilePath, bool loadShow = true);

        /// <summary>
        /// Cancel the upload
        /// </summary>
        void Cancel();

        /// <summary>
        /// Will determine if the current show is compatible with CoreS.
        /// </summary>
        bool IsCurrentShowCoreSCompatible(out string errorMessage);

        /// <summary>
        /// Will determine if the show file passed is compatible with CoreS.
        /// </summary>
        bool IsShowFileCoreSCompatible(string showFilePath, out string errorMessage);
    }
}
