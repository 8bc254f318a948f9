/*
 * Renders the control-center page that shows how full the media library's drive is, and also runs
 * two maintenance actions. On POST, the form body is read as UTF-8 URL-encoded text and its "tab"
 * value picks the action. The action is either a show reset or a tidy-up of media files against
 * the show's used items, and each is passed to the hardware thread target's ExecuteSynchronized. A
 * short status text for the action is then handed to the model. Every request, including POST,
 * then walks up from the library root to the nearest drive root and formats that drive's used and
 * total bytes.
 */
using Torverex.Contracts.Internal.Threading;
using Torverex.Content.MediaLibrary;
using SympholightCore.Http.Core;
using SympholightCore.ShowManagement.Persistence;
using System;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Text;
using System.Web;

namespace SympholightCore.Http.Sympholight.Controlcenter
{
    internal sealed class ControlcenterMediaSpacePage : ControlcenterPageBase
    {
        private readonly ShowFileManager showFileManager;
        private readonly ISynchronizationTarget hardwareThreadSynchronizationTarget;
        private readonly MediaManager mediaManager;

        private readonly string title;
        private readonly string uri;

        public ControlcenterMediaSpacePage(ShowFileManager showFileManager, ISynchronizationTarget hardwareThreadSynchronizationTarget, MediaManager mediaManager)
        {
            this.showFileManager = showFileManager;
            this.hardwareThreadSynchronizationTarget = hardwareThreadSynchronizationTarget;
            this.mediaManager = mediaManager;

            this.title = "Mediaspace";
            this.uri = ControlcenterPath + "mediaspace";
        }

        public string Title { get { return this.title; } }
        public override string Uri { get { return this.uri; } }

        public override bool DebugPage { get { return false; } }

        /// <summary>
        /// Unit prefixes indexed by how many times GetStorageUnitString divided by 1024; index 0 is
        /// plain bytes.
        /// </summary>
        private static readonly string[] prefixes = new string[] { "", "K", "M", "G", "T", "P", "E", "Z", "Y" };
        public override ResponsePage[] RenderPage(SympholightCore.Http.Core.HttpContext context, ControlcenterSession session, string topLevelPath, bool isSecure, NameValueCollection arguments)
        {
            // The page answers only when no top-level path is given or it equals
            // ControlcenterPath; otherwise null is returned.
            if (!string.IsNullOrEmpty(topLevelPath) && topLevelPath != ControlcenterPath)
            {
                return null;
            }

            string result = null;

            if (context.Request.HttpMethod == HttpMethod.Post)
            {
                NameValueCollection postArguments;
                // The action is taken from the raw request body, not from the arguments
                // collection, so the whole input stream is read here.
                using (var reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
                {
                    postArguments = HttpUtility.ParseQueryString(reader.ReadToEnd());
                }

                // A missing or unknown tab value runs nothing and leaves result null, so no status
                // text is shown.
                switch (postArguments["tab"])
                {
                    case "formatMedia":
                        this.hardwareThreadSynchronizationTarget.ExecuteSynchronized(ResetProductiveShow);
                        result = "Show reset";
                        break;
                    case "deleteFilesDirectories":
                        this.hardwareThreadSynchronizationTarget.ExecuteSynchronized(RemoveNonsequenceFiles);
                        result = "Non-sequence files deleted";
                        break;
                }
            }

            var drives = DriveInfo.GetDrives();

            var midLevelMediaFolder = new DirectoryInfo(this.mediaManager.LibraryRootPath);

            DriveInfo mediaDrive = null;
            // Tries the library folder and then each parent until one equals a drive root, e.g.
            // D:\media\lib, D:\media, then D:\ matches. The comparison is an exact string Equals
            // of full names.
            while (midLevelMediaFolder != null && mediaDrive == null)
            {
                for (int i = 0; i < drives.Length; ++i)
                {
                    if (midLevelMediaFolder.FullName.Equals(drives[i].RootDirectory.FullName))
                    {
                        mediaDrive = drives[i];
                        break;
                    }
                }

                midLevelMediaFolder = midLevelMediaFolder.Parent;
            }

            int freeSpacePercentage;
            string totalSpaceString;

            if (mediaDrive != null)
            {
                long availableBytes = mediaDrive.AvailableFreeSpace;
                long totalBytes = mediaDrive.TotalSize;

                // Despite the variable name, this is the used share: total 1000 and available 250
                // give (750 * 100) / 1000 = 75.
                freeSpacePercentage = (int)((totalBytes - availableBytes) * 100d / totalBytes);

                // The first figure is the used space.
                totalSpaceString = GetStorageUnitString(totalBytes - availableBytes) + " / " + GetStorageUnitString(totalBytes) + " used";
            }
            else
            {
                // When no drive root matched, the page shows 0 and "n/a".
                freeSpacePercentage = 0;
                totalSpaceString = "n/a";
            }

            var model = new MediaspaceModel(freeSpacePercentage, totalSpaceString, result);
            var contentPage = new ContentPage(this.Title, model.Render(), HttpStatusCode.OK, null);

            return new ResponsePage[] { contentPage };
        }

        /// <summary>
        /// Keeps dividing while the rounded quotient is at least 1. For example, 1536 gives 1.5
        /// with prefix K, because 1.5 / 1024 rounds to 0, so the text is "1.5 KBytes". Negative
        /// input is shown as "- " plus the text for its magnitude, and the number uses the current
        /// culture.
        /// </summary>
        private static string GetStorageUnitString(long space)
        {
            if (space < 0)
            {
                return "- " + GetStorageUnitString(-space);
            }

            int prefixIndex = 0;
            decimal value = space;
            // Math.Round on a decimal rounds half to even. So 512 (0.5) stays "512 Byte", but 513
            // rounds up and becomes "0.5 KBytes".
            while (Math.Round(value / 1024) >= 1)
            {
                value /= 1024;
                ++prefixIndex;
            }

            if (prefixIndex == 0)
            {
                return string.Format("{0:0.##} {1}Byte", value, prefixes[prefixIndex]);
            }

            return string.Format("{0:0.##} {1}Bytes", value, prefixes[prefixIndex]);
        }

        private void ResetProductiveShow()
        {
            this.showFileManager.CreateNewShow(true);
        }

        private void RemoveNonsequenceFiles()
        {
            // Hands the show's used media items to the media manager's TidyUp.
            this.mediaManager.TidyUp(this.showFileManager.GetUsedMediaItems());
        }
    }
}
