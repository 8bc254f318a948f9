using log4net;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Reflection;
using Torverex.Contracts.Internal.ShowManagement.Persistence;
using Torverex.Base.Utils;
using Torverex.Contracts;
using Torverex.Contracts.Content;
using Torverex.Content;
using Torverex.Content.ActionPad.Controls.ContentModel;
using Torverex.Content.Model;
using SympholightCore.Http.Core;
using Torverex.Content.MediaLibrary;
using SympholightCore.ShowManagement.Persistence;
using Torverex.Contracts.Internal.Content;
using System.Diagnostics;
using Torverex.OldRenderEngine.Engine.Core;

namespace SympholightCore.WebTouch
{
    /// <summary>
    /// The webrequest handler for "/webtouch/...". Handler for the whole ActionPad HTML.
    /// </summary>
    internal sealed class WebTouchActionPadHandler : IHttpRequestHandler
    {
        #region construction and destruction

        /// <summary>
        /// The initializing constructor.
        /// </summary>
        /// <param name="runtimeContent">The runtime content.</param>
        /// <param name="mediaManager">The media library manager.</param>
        /// <param name="showManager">The show file manager.</param>
        /// <param name="serverRootDir">The directory where the web touch files are installed.</param>
        public WebTouchActionPadHandler(RuntimeContent runtimeContent, MediaManager mediaManager, IShowFileManager showManager, string serverRootDir)
        {
            // The show manager reference is kept because the load handlers below read its ShowId,
            // not just the event arguments.
            this.runtimeContent = runtimeContent;
            this.mediaManager = mediaManager;
            this.showManager = showManager;
            this.serverRootDir = serverRootDir;

            // The resource file namespace
            htmlResourceNamespace = typeof(Torverex.Content.ActionPad.Resources.html.ReadMe).Namespace;
            // Type.Namespace is null for a type in the global namespace; without a namespace no
            // resource name could be built, so construction fails early instead of every resource
            // request returning not found.
            if (htmlResourceNamespace == null)
            {
                throw new InvalidOperationException("The content resource namespace was not found.");
            }

            // One generator is shared by all api.json requests; Set and
            // PrepareScript are called back to back on it, so the options set for one request
            // are what its JSON is built from.
            generator = new ActionPadScriptBuilder(this.runtimeContent);

            // The key is checked before subscribing, so a rejected key throws without leaving
            // handlers attached to the show manager.
            HttpServer.CheckForValidHandlerKey(this.Key);
            this.showManager.PrepareLoad += this.OnShowManagerPrepareLoad;
            this.showManager.FinishLoad += this.OnShowManagerFinishLoad;
            this.showManager.ShowOpening += this.OnShowOpening;
            // ShowCreating is bound to the EventArgs overload of OnShowManagerPrepareLoad; the
            // CancelEventArgs overload serves PrepareLoad.
            this.showManager.ShowCreating += this.OnShowManagerPrepareLoad;
            this.showManager.ShowLoaded += this.OnShowLoaded;
        }

        #endregion construction and destruction


        #region public members
        private readonly ILog _log = LogManager.GetLogger(Constants.SympholightLogger);
        /// <summary>
        /// The web page id that represents the current ActionPad.
        /// </summary>
        private Guid currentWebPageId = Guid.Empty;

        /// <summary>
        /// Any pending load, open or create clears the page id, so "?id" answers the empty Guid
        /// until the new show has loaded.
        /// </summary>
        private void OnShowManagerPrepareLoad(object sender, System.ComponentModel.CancelEventArgs e)
        {
            this.currentWebPageId = Guid.Empty;
        }

        private void OnShowOpening(object sender, System.ComponentModel.CancelEventArgs e)
        {
            this.currentWebPageId = Guid.Empty;
        }

        private void OnShowManagerPrepareLoad(object sender, EventArgs e)
        {
            this.currentWebPageId = Guid.Empty;
        }

        private void OnShowLoaded(object sender, EventArgs e)
        {
            // Both ShowLoaded and FinishLoad set the id, so whichever fires last decides the value
            // answered by "?id".
            this.currentWebPageId = this.showManager.ShowId;
        }

        private void OnShowManagerFinishLoad(object sender, EventArgs e)
        {
            this.currentWebPageId = this.showManager.ShowId;
        }

        #endregion

        #region IHttpRequestHandler members

        /// <summary>
        /// The Uri identifier of this request handler.
        /// </summary>
        public string Key => @"/webtouch";

        /// <summary>
        /// Returns true if we require authentication for the given <paramref name="url"/>.
        /// </summary>
        /// <param name="server">The web server.</param>
        /// <param name="url">The url that was accessed.</param>
        /// <returns>True, if authentication is required.</returns>
        public bool RequiresAuthentication(HttpServer server, string url)
        {
            // We do not require authentication
            return false;
        }

        /// <summary>
        /// Handles a http request.
        /// </summary>
        /// <param name="context">The http context information available for the request.</param>
        public void Handle(HttpContext context)
        {
            // A path shorter than the key, such as "/web", is treated as the bare key so the
            // Remove below cannot run past the end of the string.
            string rawUrl = context.Request.Url.AbsolutePath;
            if (rawUrl.Length < this.Key.Length)
            {
                rawUrl = this.Key;
            }
            // Everything after "/webtouch". In a web page this path will be escaped. Something like:
            // "%C3%BCmlaut/%C3%A4.html" will be transformed to "ümlaut/ä.html"
            string answer = Uri.UnescapeDataString(rawUrl.Replace('/', '\\')).Remove(0, this.Key.Length);

            // if the plain request comes in: "/webtouch/" then serve the index.html
            if (answer == @"\")
            {
                // The content of the index.html resource is sent, with the mime type derived
                // from "\index.html".
                byte[] indexBuffer = this.GetResource(@"\index.html");
                if (indexBuffer == null)
                {
                    context.CloseWithHttpError(HttpStatusCode.NotFound);
                    return;
                }
                context.SendAndClose(indexBuffer, MimeTypeUtility.GetMimeType(@"\index.html"));
                return;
            }
            else if (answer == @"\api.json")
            {
                // Defaults with no query: index -1 and auto-choose on, so the first active
                // instance is picked.
                int contentIndex = -1;
                bool autoChooseFirst = true;
                bool autoChoosePrev = false;
                bool autoChooseNext = false;
                System.Collections.Specialized.NameValueCollection queryStrings = context.Request.QueryString;
                if (queryStrings.HasKeys())
                {
                    for (int i = 0; i < queryStrings.Count; i++)
                    {
                        string key = queryStrings.GetKey(i);
                        // "one_instance" turns auto-choose off even when its value does not parse;
                        // the index then stays -1, which GetAvailableInstances treats as out of
                        // range and answers empty.
                        if (string.Compare(key, "one_instance", StringComparison.OrdinalIgnoreCase) == 0)
                        {
                            autoChooseFirst = false;
                            string[] values = queryStrings.GetValues(i);
                            if (values != null)
                            {
                                try
                                {
                                    // Only the first value is used:
                                    // "?one_instance=2&one_instance=5" gives index 2.
                                    contentIndex = Convert.ToInt32(values[0], CultureInfo.InvariantCulture);
                                }
                                catch (Exception ex)
                                {
                                    System.Diagnostics.Trace.WriteLine("WebTouchActionPadHandler.error converting to int32:" + ex.Message);
                                }
                            }
                        }
                        if (string.Compare(key, "next_instance", StringComparison.OrdinalIgnoreCase) == 0)
                        {
                            autoChooseNext = true;
                        }
                        if (string.Compare(key, "id", StringComparison.OrdinalIgnoreCase) == 0)
                        {
                            autoChoosePrev = true;
                        }
                    }
                }
                // Precedence is fixed: "next_instance" wins over "id", and "id" wins over the
                // plain api response, whatever order the keys appear in.
                if (autoChooseNext)
                {
                    string testApiContent = GetAvailableInstances(autoChooseFirst, contentIndex);
                    context.SendAndClose(testApiContent, MimeTypeUtility.GetMimeType(answer));
                    return;
                }
                if (autoChoosePrev)
                {
                    context.SendAndClose(Convert.ToString(currentWebPageId), MimeTypeUtility.GetMimeType(answer));
                    return;
                }
                string api = this.GetWebApiResponse(autoChooseFirst, contentIndex);
                // An empty api answer falls back to the portal JSON, so the panel still gets a
                // usable response with no current interface.
                if (string.IsNullOrEmpty(api))
                {
                    WebPortalPageGenerator webPortalPageGenerator = new WebPortalPageGenerator();
                    api = webPortalPageGenerator.GenerateJsonApi();
                }
                context.SendAndClose(api, MimeTypeUtility.GetMimeType(answer));
                return;
            }
            else if (answer.StartsWith(@"\html", StringComparison.Ordinal))
            {
                byte[] buffer = this.GetResource(answer);
                if (buffer == null)
                {
                    context.CloseWithHttpError(HttpStatusCode.NotFound);
                    return;
                }
                context.SendAndClose(buffer, MimeTypeUtility.GetMimeType(answer));
                return;
            }
            else if (answer.StartsWith(@"\css", StringComparison.Ordinal))
            {
                byte[] buffer = this.GetResource(answer);
                if (buffer == null)
                {
                    context.CloseWithHttpError(HttpStatusCode.NotFound);
                    return;
                }
                context.SendAndClose(buffer, MimeTypeUtility.GetMimeType(answer));
                return;
            }
            else if (answer.StartsWith(@"\js", StringComparison.Ordinal))
            {
                byte[] buffer = this.GetResource(answer);
                if (buffer == null)
                {
                    context.CloseWithHttpError(HttpStatusCode.NotFound);
                    return;
                }
                context.SendAndClose(buffer, MimeTypeUtility.GetMimeType(answer));
                return;
            }
            else if (answer.StartsWith(@"\media", StringComparison.Ordinal))
            {
                string mimeType;
                byte[] buffer = this.GetMediaContent(answer, out mimeType);
                if (buffer == null)
                {
                    context.CloseWithHttpError(HttpStatusCode.NotFound);
                    return;
                }
                context.SendAndClose(buffer, mimeType);
                return;
            }
            else if (answer.StartsWith(@"\objectmedia", StringComparison.Ordinal))
            {
                // TrimStart drops the leading separator; otherwise Path.Combine would treat the
                // rest as rooted and discard serverRootDir.
                string filePath = System.IO.Path.Combine(this.serverRootDir, answer.TrimStart('\\').Replace('\\', System.IO.Path.DirectorySeparatorChar));
                // The containment check runs on the combined path so "..\" segments that resolve
                // outside serverRootDir get a not found answer rather than a file.
                byte[] buffer = IsInsideDirectory(this.serverRootDir, filePath) ? GetLocalFileContent(filePath) : null;
                if (buffer == null)
                {
                    context.CloseWithHttpError(HttpStatusCode.NotFound);
                    return;
                }
                context.SendAndClose(buffer, MimeTypeUtility.GetMimeType(answer));
                return;
            }
            else if (answer.StartsWith(@"\apcomp", StringComparison.Ordinal))
            {
                // The path uses '\' throughout; under Mono that is no directory separator.
                string answerWithoutExtension = Path.GetFileNameWithoutExtension(answer.Replace('\\', Path.DirectorySeparatorChar));
                ContentClass contentClass = null;
                // Order matters for shared prefixes: "ColorPickerWheel" is tested before
                // "ColorPicker", otherwise a wheel id such as "ColorPickerWheel1" would be looked
                // up among plain color pickers.
                if (answerWithoutExtension.StartsWith("Tab", StringComparison.Ordinal))
                {
                    contentClass = ApTab.Class;
                }
                else if (answerWithoutExtension.StartsWith("Button", StringComparison.Ordinal))
                {
                    contentClass = ApButton.Class;
                }
                else if (answerWithoutExtension.StartsWith("ToggleButton", StringComparison.Ordinal))
                {
                    contentClass = ApToggleButton.Class;
                }
                else if (answerWithoutExtension.StartsWith("Image", StringComparison.Ordinal))
                {
                    contentClass = ApImage.Class;
                }
                else if (answerWithoutExtension.StartsWith("ColorPickerWheel", StringComparison.Ordinal))
                {
                    contentClass = ApColorPickerWheel.Class;
                }
                else if (answerWithoutExtension.StartsWith("ColorPicker", StringComparison.Ordinal))
                {
                    contentClass = ApColorPicker.Class;
                }
                else if (answerWithoutExtension.StartsWith("Label", StringComparison.Ordinal))
                {
                    contentClass = ApLabel.Class;
                }
                else if (answerWithoutExtension.StartsWith("IFrame", StringComparison.Ordinal))
                {
                    contentClass = ApIFrame.Class;
                }
                else if (answerWithoutExtension.StartsWith("Slider", StringComparison.Ordinal))
                {
                    contentClass = ApSlider.Class;
                }
                string settings = "";
                if (contentClass != null)
                {
                    foreach (RuntimeContentObject tab in this.runtimeContent.GetAllInstances(contentClass))
                    {
                        // The whole file name without extension must equal the control's id; the
                        // prefix test above only selects which class to search.
                        if (tab.GetPropertyValue(ApBasic.PropertyId) == answerWithoutExtension)
                        {
                            settings = tab.GetPropertyValue(ApBasic.PropertySettings);
                            break;
                        }
                    }
                }
                // A control that exists but has empty settings is answered with not found, the
                // same as an unknown id.
                if (string.IsNullOrEmpty(settings))
                {
                    context.CloseWithHttpError(HttpStatusCode.NotFound);
                    return;
                }
                context.SendAndClose(settings, "text/xml");
                return;
            }
            // It was nothing of the above, closed with a not found error.
            context.CloseWithHttpError(HttpStatusCode.NotFound);
        }

        /// <summary>
        /// Retrieves a json formatted string that contains all the data about the current shown user interface.
        /// </summary>
        /// <param name="autoChooseFirst">Instructs to automatically chose the first instance of the current user interface if the
        /// textual representation was empty.</param>
        /// <param name="contentIndex">A numerical index to a specific instance of the current user interface.</param>
        /// <returns>A json formatted string that contains the textual representation of the current user interface.</returns>
        private string GetWebApiResponse(bool autoChooseFirst, int contentIndex)
        {
            this.generator.Set(autoChooseFirst, contentIndex);
            return this.generator.PrepareScript();
        }

        /// <summary>
        /// Retrieves a string that describes an available instance of the current user interface.
        /// </summary>
        /// <param name="autoChooseFirst">Instructs to automatically chose the first active instance of the current user interface.</param>
        /// <param name="contentIndex">A numerical index to a specific instance of the current user interface.</param>
        /// <returns>A string describing the chosen instance, or an empty string if none was found.</returns>
        private string GetAvailableInstances(bool autoChooseFirst, int contentIndex)
        {
            string settings = "";
            List<RuntimeContentObject> runtimeContentObjects = this.runtimeContent.GetAllInstances(ApContent.Class);
            if (autoChooseFirst)
            {
                foreach (RuntimeContentObject contentObject in runtimeContentObjects)
                {
                    if (contentObject.Type == ApContent.Type && contentObject.GetPropertyValue(ApContent.PropertyActive))
                    {
                        // The answer has the form "class name;instance id;property identifier" for
                        // the first object of exactly ApContent.Type that is active.
                        settings = ApContent.Type.ContentClass.DisplayName + ";" + contentObject.ID.ToString() + ";" + ((ContentObjectPropertyDescriptor)ApContent.PropertySettings).Identifier;
                        break;
                    }
                }
            }
            else
            {
                // Out of range indexes, including the -1 default, yield an empty string; indexing
                // follows the order of GetAllInstances.
                if (contentIndex >= 0 && contentIndex < runtimeContentObjects.Count)
                {
                    settings = ApContent.Type.ContentClass.DisplayName + ";" + runtimeContentObjects[contentIndex].ID.ToString() + ";" + ((ContentObjectPropertyDescriptor)ApContent.PropertySettings).Identifier;
                }
            }
            return settings;
        }

        /// <summary>
        /// Retrieves an actionpad resource (_file) from within the application assembly.
        /// </summary>
        /// <param name="relativeUri">The resource to retrieve.</param>
        /// <returns>The binary of a resource or null if no resource could be found.</returns>
        private byte[] GetResource(string relativeUri)
        {
            // Must be placed in the default namespace
            relativeUri = htmlResourceNamespace + "." + relativeUri.TrimStart('/', '\\');
            // No directory separators are allowed
            string text = relativeUri.Replace(@"/", ".").Replace(@"\", ".");
            // Get the content
            byte[] buffer = null;
            try
            {
                using (Stream stream = Assembly.GetAssembly(typeof(Torverex.Content.ActionPad.Resources.html.ReadMe)).GetManifestResourceStream(text))
                {
                    if (stream != null)
                    {
                        buffer = new byte[stream.Length];
                        // A single Read call is used; the buffer is sized from stream.Length, so a
                        // resource whose stream cannot report its length fails into the catch and
                        // returns null.
                        stream.Read(buffer, 0, buffer.Length);
                    }
                }
            }
            catch (System.Exception ex)
            {
                _log.Error($@"Error was not expected: {ex.ToString()}");
            }
            return buffer;
        }

        /// <summary>
        /// Retrieves media file content from within the sympholight platform.
        /// </summary>
        /// <param name="str">A string describing which media has to be read.</param>
        /// <param name="mimeType">Returns the mime type of the content.</param>
        /// <returns>An array of byte which represent the called file.</returns>
        private byte[] GetMediaContent(string str, out string mimeType)
        {
            // Until an image is found the mime type is whatever GetMimeType returns for null.
            mimeType = MimeTypeUtility.GetMimeType(null);
            string[] bits = str.Split('\\');

            if (bits.Length > 2)
            {
                // "\media\{guid}\..." splits into "", "media", the guid and the rest; bits[2] must be a
                // Guid string or the constructor throws.
                Guid mediaGuid = new Guid(bits[2]);
                IMediaLibraryItemInternal item = this.mediaManager.FindById(mediaGuid);
                // Only image files are served, and always from the transcoded path rather than the
                // original.
                if (item != null && item.ItemType == MediaTopologyType.File && item.Category == MediaFileType.Image)
                {
                    IMediaLibraryImageItemInternal imageItem = (IMediaLibraryImageItemInternal)item;
                    mimeType = MimeTypeUtility.GetMimeType(imageItem.TranscodedFilePath);
                    return GetLocalFileContent(imageItem.TranscodedFilePath);
                }
            }
            return null;
        }

        /// <summary>
        /// Checks whether a path resolves to a location below the given base directory.
        /// </summary>
        /// <param name="baseDir">The base directory; an empty value stands for the current directory.</param>
        /// <param name="path">The path to check.</param>
        /// <returns>True, if the path lies inside the base directory.</returns>
        private static bool IsInsideDirectory(string baseDir, string path)
        {
            try
            {
                // An empty base stands for the current directory, as the summary states.
                string fullBase = Path.GetFullPath(string.IsNullOrEmpty(baseDir) ? "." : baseDir);
                // The trailing separator keeps a sibling such as "C:\webroot2" from passing as
                // inside "C:\webroot".
                if (!fullBase.EndsWith(Path.DirectorySeparatorChar.ToString(), StringComparison.Ordinal))
                {
                    fullBase += Path.DirectorySeparatorChar;
                }
                string fullPath = Path.GetFullPath(path);
                // The comparison ignores case, matching case-insensitive file system paths.
                return fullPath.StartsWith(fullBase, StringComparison.OrdinalIgnoreCase);
            }
            catch (System.Exception ex)
            {
                Trace.WriteLine(@"WebTouchActionPadHandler.IsInsideDirectory exception:" + ex.Message);
                // Any path that cannot be resolved counts as outside.
                return false;
            }
        }

        /// <summary>
        /// Gets the binary data of a local file.
        /// </summary>
        /// <param name="filePath">File path pointing to a file which has to be read.</param>
        /// <returns>An array of byte which represent the called file.</returns>
        private static byte[] GetLocalFileContent(string filePath)
        {
            byte[] buffer = null;
            try
            {
                // FileShare.ReadWrite lets a file be read while another process still has it open
                // for writing.
                using (FileStream reader = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                {
                    buffer = new byte[reader.Length];
                    reader.Read(buffer, 0, buffer.Length);
                }
            }
            catch (System.Exception ex)
            {
                // Errors are swallowed and null is returned, which callers turn into a not found
                // answer.
                Trace.WriteLine(@"WebTouchActionPadHandler.GetLocalFileContent exception:" + ex.Message);
            }
            return buffer;
        }

        #endregion IHttpRequestHandler members

        #region private members

        /// <summary>
        /// Provides access to the runtime content.
        /// </summary>
        private readonly RuntimeContent runtimeContent;

        /// <summary>
        /// Grants access to the media library.
        /// </summary>
        private readonly MediaManager mediaManager;

        /// <summary>
        /// Grants access to the show manager.
        /// </summary>
        private readonly IShowFileManager showManager;

        /// <summary>
        /// Stores the installation directory of the web touch files.
        /// </summary>
        private readonly string serverRootDir;

        /// <summary>
        /// The namespace of the embedded html and related content.
        /// </summary>
        private readonly string htmlResourceNamespace;

        /// <summary>
        /// The web page generator.
        /// </summary>
        private readonly ActionPadScriptBuilder generator;

        #endregion private members
    }
}
