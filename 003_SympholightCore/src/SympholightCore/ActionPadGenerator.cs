/*
 * Serves the tablet control page over HTTP from the content model. ActionPadScriptBuilder turns
 * the ApContent instances into a parenthesised JavaScript object literal that carries the selected
 * UI's HTML and JSON settings strings. ActionPadRequestHandler, under "/Ipad/", strips its key
 * from the path and tries its prefix branches in order; the first match answers with generated
 * script, an embedded resource, a media-library image, a file under the CSS folder or one
 * control's settings, and anything unmatched gets a 404. The handler shares one builder across
 * requests, and callers must run Set before PrepareScript. Show-file-manager events keep a show id
 * current, and a session check returns it. ActionPadActionRequestHandler, under "/Ipad/Action/",
 * answers two fixed commands.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using Torverex.Content.ActionPad.Controls.ContentModel;
using Torverex.Content.Model;
using Torverex.Content.ActionPad.Resources.html;
using Torverex.Contracts.Content;
using Torverex.Contracts.Internal.Content;
 
namespace SympholightCore
{
    #region GenerateScript

    /// <summary>
    /// Holds state between calls: Set fills the selected HTML and the resource map, and
    /// PrepareScript serialises them as ({"js":{"css":"…","0":"…",…,"ver":"…"},"ui":"…"}). A
    /// PrepareScript without a prior Set emits an empty js map and an empty ui.
    /// </summary>
    internal sealed class ActionPadScriptBuilder
    {
        /// <summary>
        /// HTML of the ApContent object that the last Set chose. It is empty when nothing matched.
        /// </summary>
        string _activeUi;
        /// <summary>
        /// Maps the key "css", one decimal key per ApContent instance and "ver" to JSON text. Each
        /// value is later embedded as a quoted string in the js map.
        /// </summary>
        readonly Dictionary<string, string> _js;
        private readonly RuntimeContent _content;

        public ActionPadScriptBuilder(RuntimeContent content)
        {
            _activeUi = "";
            _js = new Dictionary<string, string>();
            _content = content;
        }

        /// <summary>
        /// Selection runs first and resources are rebuilt second. Each step queries the content
        /// again, so both see the current instances.
        /// </summary>
        public void Set(bool isActive, int idx)
        {
            _getActiveUi(isActive, idx);
            _prepareResources();
        }

        /// <summary>
        /// When isActive is true, idx is ignored and the first instance whose Type is exactly
        /// ApContent.Type and whose active property is set wins. When it is false, idx indexes all
        /// instances; for example, with 3 instances, idx 2 selects the last one, while 3 or -1
        /// select nothing.
        /// </summary>
        private void _getActiveUi(bool isActive, int idx)
        {
            // The reset makes a miss give an empty UI instead of leaving the HTML chosen by the
            // previous request.
            _activeUi = "";
            List<RuntimeContentObject> objs = _content.GetAllInstances(ApContent.Class);
            if (isActive)
            {
                foreach (RuntimeContentObject obj in objs)
                {
                    if (obj.Type == ApContent.Type && obj.GetPropertyValue(ApContent.PropertyActive))
                    {
                        _activeUi = obj.GetPropertyValue(ApContent.PropertyHtml);
                        return;
                    }
                }
            }
            else
            {
                if (idx >=0 && idx < objs.Count)
                {
                    _activeUi = objs[idx].GetPropertyValue(ApContent.PropertyHtml);
                }
            }
        }

        private void _prepareResources()
        {
            // Without the clear, index keys from an earlier, larger content set would survive into
            // the map.
            _js.Clear();
            _js[@"css"] = _prepareCss();
            List<RuntimeContentObject> objs = _content.GetAllInstances(ApContent.Class);
            for (int i = 0; i < objs.Count; i++)
            {
                // Keys follow GetAllInstances order, so key "1" belongs to the same instance that
                // has Index 1 in the css list. Each value describes that instance's tab items.
                _js[string.Format("{0}", i)] = _prepareSettings(objs[i].GetPropertyValue(ApContent.PropertyItems));
            }
            // The doubled braces are literal braces for string.Format. The value becomes
            // {"mver":"<four-part version>"} taken from the executing assembly.
            _js["ver"] = string.Format("{{\"mver\":\"{0}\"}}", Assembly.GetExecutingAssembly().GetName().Version);
        }

        /// <summary>
        /// Builds {"CssFileCount":N,"CssFiles":[…]} with one entry per instance, holding its
        /// escaped display name and its index. For example, instances named "A B" and "C" give
        /// {"CssFileCount":2,"CssFiles":[{"File":"A%20B","Index":0},{"File":"C","Index":1}]}.
        /// </summary>
        private string _prepareCss()
        {
            List<RuntimeContentObject> objs = _content.GetAllInstances(ApContent.Class);
            string settings = string.Format(@"{{""CssFileCount"":{0},""CssFiles"":[", objs.Count);
            for(int i=0;i< objs.Count;i++)
            {
                // Writes a comma before every entry except the first, so the array has no trailing
                // comma.
                if (i > 0)
                {
                    settings += ",";
                }
                settings += string.Format(@"{{""File"":""{0}"",""Index"":{1}}}", Uri.EscapeDataString(objs[i].GetPropertyValue(BaseContentClass.PropertyDisplayName)), i);
            }
            return settings + "]}";
        }

        private string _prepareSettings(IList<RuntimeContentObject> objs)
        {
            // The page script parses this as JSON, drops TabCount and splits the remaining value.
            string settings = string.Format(@"{{""TabCount"":{0},""Tabs"":""", objs.Count);
            for (int i = 0; i < objs.Count; i++)
            {
                // Uri.EscapeDataString leaves '-' unescaped, so the code replaces it with %2D, and
                // the only raw hyphen in an entry is then the one between text and id. For
                // example, text "A-B" with id "t1" becomes "A%2DB-t1|", and the string always ends
                // with a '|'.
                settings += Uri.EscapeDataString(objs[i].GetPropertyValue(ApTab.PropertyText)).Replace("-", "%2D") + "-" + Uri.EscapeDataString(objs[i].GetPropertyValue(ApBasic.PropertyId)).Replace("-", "%2D") + "|";
            }
            return settings + @"""}";
        }

        private string _prepareScript()
        {
            // The closing brace here ends the js map, and _prepareUi adds the object's closing
            // brace after it.
            return "{" + _prepareWindowJsResources() + _prepareExecuteFunc() + _prepareCallbacks() + "},";
        }
        /// <summary>
        /// Opens the "js" object but leaves it unclosed, because _prepareScript closes it after the
        /// execute and callback parts. The separator starts empty, so a comma goes only between
        /// pairs.
        /// </summary>
        private string _prepareWindowJsResources()
        {
            string script = @"""js"":{";
            string separator = "";
            foreach (KeyValuePair<string, string> pair in _js)
            {
                // Backslashes and quotes in the values are escaped, so each value stays inside its
                // quoted string.
                script = script + separator + string.Format(@"""{0}"":""{1}""", pair.Key, pair.Value.Replace(@"\", @"\\").Replace(@"""", @"\"""));
                separator = ",";
            } 
            return script;
        }
        /// <summary>
        /// Its return value lands straight after the last js pair, inside the js object, so any
        /// text returned here would need its own leading comma.
        /// </summary>
        private string _prepareExecuteFunc()
        {
            return string.Empty;
        }
        /// <summary>
        /// Like _prepareExecuteFunc, it currently adds nothing between the js pairs and the closing
        /// brace.
        /// </summary>
        private string _prepareCallbacks()
        {
            return string.Empty;
        }
        /// <summary>
        /// The HTML is percent-escaped with Uri.EscapeUriString rather than backslash-escaped like
        /// the js values, so the page must unescape it. The trailing brace closes the outermost
        /// object.
        /// </summary>
        private string _prepareUi()
        {
            return @"""ui"":""" + Uri.EscapeUriString(_activeUi) + @"""}";
        }
        /// <summary>
        /// The parentheses let the text be evaluated as an expression that yields the object
        /// literal, not read as a block. The output reflects the most recent Set.
        /// </summary>
        public string PrepareScript()
        {
            return "(" + _prepareScript() + _prepareUi() + ")";
        }
    }
    #endregion
 
    #region HttpServer ActionPad
    /// <summary>
    /// Handles every path under its key without authentication. Handle branches on the decoded
    /// remainder of the path, and the branch order decides which one wins on overlapping prefixes.
    /// </summary>
    internal sealed class ActionPadRequestHandler : SympholightCore.Http.Core.IHttpRequestHandler
    {
        readonly log4net.ILog _logger = log4net.LogManager.GetLogger("Sympholight");
        /// <summary>
        /// Namespace of the ReadMe type. It serves as the prefix of the manifest resource names
        /// that _fromResources reads.
        /// </summary>
        private readonly string _root;
        private readonly RuntimeContent _content;
        private readonly Torverex.Content.MediaLibrary.MediaManager _mediaManager;
        private readonly Torverex.Contracts.Internal.ShowManagement.Persistence.IShowFileManager _showFileManager;
        /// <summary>
        /// Base directory for "resources" requests. Requests outside it are refused by
        /// _isWithinFolder.
        /// </summary>
        private readonly string _cssFolder;
        /// <summary>
        /// A single builder shared by all requests handled by this instance. Each use re-runs Set
        /// before PrepareScript.
        /// </summary>
        private readonly ActionPadScriptBuilder _activeUi;

        public ActionPadRequestHandler(RuntimeContent content, Torverex.Content.MediaLibrary.MediaManager mediaManager,
            Torverex.Contracts.Internal.ShowManagement.Persistence.IShowFileManager showFileManager, string cssFolder)
        {
            _root = typeof(ReadMe).Namespace;
            // Type.Namespace is null only for a type in the global namespace. Resource lookup
            // needs a prefix, so construction stops there.
            if (_root == null)
            {
                throw new InvalidOperationException("Namespace missing");
            }
            _content = content;
            _mediaManager = mediaManager;
            _showFileManager = showFileManager;
            _cssFolder = cssFolder;
            _activeUi = new ActionPadScriptBuilder(content);

            SympholightCore.Http.Core.HttpServer.CheckForValidHandlerKey(Key);

            // These handlers keep _fileGuid matched to the show that has finished loading. Any
            // open, create or prepare-load event clears it first.
            _showFileManager.PrepareLoad += _showFileManagerOnPrepareLoad;
            _showFileManager.FinishLoad += _showFileManager_FinishLoad;
            _showFileManager.ShowOpening += _showFileManager_ShowOpening;
            _showFileManager.ShowCreating += _showFileManagerOnShowCreating;
            _showFileManager.ShowLoaded += _showFileManager_ShowLoaded;
        }

        /// <summary>
        /// Set from ShowId after ShowLoaded or FinishLoad and reset to Guid.Empty by the other
        /// three events. It is sent back unchanged for the WasSessionValidity query.
        /// </summary>
        private Guid _fileGuid = Guid.Empty;

        void _showFileManager_ShowOpening(object sender, System.ComponentModel.CancelEventArgs e)
        {
            _fileGuid = Guid.Empty;
        }
        void _showFileManagerOnShowCreating(object sender, System.ComponentModel.CancelEventArgs e)
        {
            _fileGuid = Guid.Empty;
        }

        private void _showFileManagerOnPrepareLoad(object sender, EventArgs e)
        {
            _fileGuid = Guid.Empty;
        }

        private void _showFileManager_ShowLoaded(object sender, EventArgs e)
        {
            _fileGuid = _showFileManager.ShowId;
        }
        private void _showFileManager_FinishLoad(object sender, EventArgs e)
        {
            _fileGuid = _showFileManager.ShowId;
        }

        public string Key
        {
            get { return @"/Ipad/"; }
        }

        /// <summary>
        /// Returns false for every URL, so no branch of Handle is protected by a login.
        /// </summary>
        public bool RequiresAuthentication(SympholightCore.Http.Core.HttpServer server, string url)
        {
            return false;
        }

        public void Handle(SympholightCore.Http.Core.HttpContext context)
        {
            string subUrl = context.Request.Url.AbsolutePath;
            // Without this guard, a path such as "/Ipad" (5 characters, against the 6 in the key)
            // would make Remove throw. Substituting the key leaves an empty url, which falls
            // through to the final 404.
            if (subUrl.Length < Key.Length)
            {
                subUrl = Key;
            }
            // Slashes become the platform separator before decoding, and then the first Key.Length
            // characters are dropped. On Windows, "/Ipad/js/tab-1.js" becomes "js\tab-1.js".
            string url = Uri.UnescapeDataString(subUrl.Replace('/', System.IO.Path.DirectorySeparatorChar)).Remove(0, Key.Length);
            if (url == "RefetchScript")
            {
                context.SendAndClose("false", Torverex.Base.Utils.MimeTypeUtility.GetMimeType(url));

                return;
            }
            if (url == "ExecuteScript")
            {
                // With no TargetUi parameter, the active ApContent is used. If the parameter is
                // present but cannot be parsed, index mode is kept with -1, which selects nothing.
                int targetIndex = -1;
                bool isActive = true;
                bool wasRefreshWindow = false;
                bool wasSessionValidity = false;
                System.Collections.Specialized.NameValueCollection parameters = context.Request.QueryString;
                if (parameters.HasKeys())
                {
                    for (int i = 0; i < parameters.Count; i++)
                    {
                        string paramKey = parameters.GetKey(i);
                        if (string.Compare(paramKey, "TargetUi", StringComparison.OrdinalIgnoreCase) == 0)
                        {
                            isActive = false;
                            // NameValueCollection groups repeated keys, and only the first value
                            // is used. For example, TargetUi=2&TargetUi=5 selects index 2.
                            string[] values = parameters.GetValues(i);
                            if (values != null)
                            {
                                try
                                {
                                    targetIndex = Convert.ToInt32(values[0], CultureInfo.InvariantCulture);
                                }
                                catch (Exception ex)
                                {
                                    System.Diagnostics.Trace.WriteLine("Reader -> PrepareScript : Invalid value -> TargetUi -> " + ex.Message);
                                }
                            }
                        }
                        // Only the presence of these keys counts. For example, WasRefreshWindow=0
                        // still sets the flag.
                        if (string.Compare(paramKey, "WasRefreshWindow", StringComparison.OrdinalIgnoreCase) == 0)
                        {
                            wasRefreshWindow = true;
                        }
                        if (string.Compare(paramKey, "WasSessionValidity", StringComparison.OrdinalIgnoreCase) == 0)
                        {
                            wasSessionValidity = true;
                        }
                    }
                }
                // A refresh request takes precedence over a session check, and both take
                // precedence over returning the full script.
                if (wasRefreshWindow)
                {
                    // Returns a reference of the form "<class display name>/<object id>/<settings
                    // identifier>", or an empty string when no ApContent matches.
                    string script = _getActionPadScript(isActive, targetIndex);
                    context.SendAndClose(script, Torverex.Base.Utils.MimeTypeUtility.GetMimeType(url));
                    return;
                }

                if (wasSessionValidity)
                {
                    // Sends the current show id as text. It is Guid.Empty until a load completes
                    // after the last open, create or prepare event.
                    context.SendAndClose( Convert.ToString(_fileGuid), Torverex.Base.Utils.MimeTypeUtility.GetMimeType(url));
                    return;
                }
                // Builds the full object literal through the shared builder for the chosen UI.
                string content = _getActiveUi(isActive, targetIndex);
                if (string.IsNullOrEmpty(content))
                {
                    ApScript appScript = new ApScript();

                    content = appScript.TransformText();
                }
                context.SendAndClose(content, Torverex.Base.Utils.MimeTypeUtility.GetMimeType(url));
                return;
            }
            // Files under "css" come from embedded resources. A missing resource gives 404 rather
            // than an empty body.
            if (url.StartsWith(@"css", StringComparison.Ordinal))
            {
                byte[] content = _fromResources(url);
                if (content == null)
                {
                    context.CloseWithHttpError(System.Net.HttpStatusCode.NotFound);
                    return;
                }
                context.SendAndClose(content, Torverex.Base.Utils.MimeTypeUtility.GetMimeType(url));
                return;
            }
            if (url.StartsWith(@"css2", StringComparison.Ordinal))
            {
                byte[] content = _fromResources(url);
                if (content == null)
                {
                    context.CloseWithHttpError(System.Net.HttpStatusCode.NotFound);
                    return;
                }
                context.SendAndClose(content, Torverex.Base.Utils.MimeTypeUtility.GetMimeType(url));
                return;
            }
            // A "js/" path is taken here only when an embedded resource matches it; otherwise it
            // goes on to the per-control branch further down.
            if (url.StartsWith(@"js", StringComparison.Ordinal) && (!url.StartsWith(@"js" + System.IO.Path.DirectorySeparatorChar, StringComparison.Ordinal) || _fromResources(url) != null))
            {
                byte[] content = _fromResources(url);
                if (content == null)
                {
                    context.CloseWithHttpError(System.Net.HttpStatusCode.NotFound);
                    return;
                }
                context.SendAndClose(content, Torverex.Base.Utils.MimeTypeUtility.GetMimeType(url));
                return;
            }

            // Handles paths of the form "Media/<guid>". _fromLibrary serves only still images and
            // returns null for everything else, which becomes a 404.
            if (url.StartsWith(@"Media", StringComparison.Ordinal))
            {
                string mimeType;
                byte[] content = _fromLibrary(url, out mimeType);
                if (content == null)
                {
                    context.CloseWithHttpError(System.Net.HttpStatusCode.NotFound);
                    return;
                }
                context.SendAndClose(content, mimeType);
                return;
            }
            // url keeps its "resources" prefix, so files are looked up in a "resources" subfolder
            // of _cssFolder. The containment check turns a path that climbs out of _cssFolder
            // through ".." into a 404.
            if (url.StartsWith(@"resources", StringComparison.Ordinal))
            {
                string fullname = System.IO.Path.Combine(_cssFolder, url);
                if (!_isWithinFolder(_cssFolder, fullname))
                {
                    context.CloseWithHttpError(System.Net.HttpStatusCode.NotFound);
                    return;
                }
                byte[] data = _getContent(fullname);
                if (data == null)
                {
                    context.CloseWithHttpError(System.Net.HttpStatusCode.NotFound);
                    return;
                }
                context.SendAndClose(data, Torverex.Base.Utils.MimeTypeUtility.GetMimeType(url));
                return;
            }
            // Handles per-control settings. The file name without its extension picks the content
            // class by prefix, and an object matches when its Id equals the whole name, prefix
            // included. For example, "js/button-7.js" looks for the ApButton whose Id is
            // "button-7".
            if (url.StartsWith(@"js" + System.IO.Path.DirectorySeparatorChar, StringComparison.Ordinal))
            {
                string name = System.IO.Path.GetFileNameWithoutExtension(url);
                ContentClass cClass = null;
                if (name.StartsWith("tab-", StringComparison.Ordinal))
                {
                    cClass = ApTab.Class;
                }
                else if (name.StartsWith("button-", StringComparison.Ordinal))
                {
                    cClass = ApButton.Class;
                }
                else if (name.StartsWith("toggle_button-", StringComparison.Ordinal))
                {
                     cClass = ApToggleButton.Class;
                }
                else if (name.StartsWith("image-", StringComparison.Ordinal))
                {
                     cClass = ApImage.Class;
                }
                else if (name.StartsWith("wheel_picker-", StringComparison.Ordinal))
                {
                     cClass = ApColorPickerWheel.Class;
                }
                else if (name.StartsWith("color_picker-", StringComparison.Ordinal))
                {
                     cClass = ApColorPicker.Class;
                }
                else if (name.StartsWith("label-", StringComparison.Ordinal))
                {
                     cClass = ApLabel.Class;
                }
                else if (name.StartsWith("iframe-", StringComparison.Ordinal))
                {
                     cClass = ApIFrame.Class;
                }
                else if (name.StartsWith("slider-", StringComparison.Ordinal))
                {
                     cClass = ApSlider.Class;
                }
                string content = "";
                // Casting to object forces a reference null check, which bypasses any == operator
                // that ContentClass may define. If no prefix matched, content stays empty and the
                // request gets a 404.
                if ((object)cClass != null)
                {
                    List<RuntimeContentObject> objs = _content.GetAllInstances(cClass);
                    foreach (RuntimeContentObject obj in objs)
                    {
                        // Only the first object with a matching Id is used.
                        if (obj.GetPropertyValue(ApBasic.PropertyId) == name)
                        {
                            content = obj.GetPropertyValue(ApBasic.PropertySettings);
                            break;
                        }
                    }
                }
                if (string.IsNullOrEmpty(content))
                {
                    context.CloseWithHttpError(System.Net.HttpStatusCode.NotFound);
                    return;
                }
                context.SendAndClose(content, @"application/javascript");
                return;
            }
            context.CloseWithHttpError(System.Net.HttpStatusCode.NotFound);
        }

        /// <summary>
        /// Set must run before PrepareScript, because PrepareScript serialises whatever Set last
        /// stored in the shared builder.
        /// </summary>
        private string _getActiveUi(bool isActive, int idx)
        {
            _activeUi.Set(isActive, idx);
            return _activeUi.PrepareScript();
        }
        /// <summary>
        /// Uses the same selection rules as the builder's _getActiveUi but returns a reference
        /// string instead of HTML. Selecting a missing index, or finding no active object, returns
        /// an empty string.
        /// </summary>
        private string _getActionPadScript(bool isActive, int idx)
        {
            string script = "";
            List<RuntimeContentObject> objs = _content.GetAllInstances(ApContent.Class);
            if (isActive)
            {
                foreach (RuntimeContentObject obj in objs)
                {
                    if (obj.Type == ApContent.Type && obj.GetPropertyValue(ApContent.PropertyActive))
                    {
                        script = ApContent.Type.ContentClass.DisplayName + '/' + obj.ID.ToString() + '/' +
                                 ApContent.PropertySettings.Identifier;
                        break;
                    }
                }
            }
            else
            {
                if (idx >= 0 && idx < objs.Count)
                {
                    script = ApContent.Type.ContentClass.DisplayName + '/' + objs[idx].ID.ToString() + '/' +
                             ApContent.PropertySettings.Identifier;
                }
            }
            return script;
        }

        private byte[] _fromResources(string url)
        {
            //replace path
            url = _root + System.IO.Path.DirectorySeparatorChar + url;
            // All '/' and '\' characters are unified to the platform separator. Manifest resource
            // names must match exactly, so the prefix and the path separators have to line up with
            // the embedded names.
            string temp = url.Replace(@"/", System.IO.Path.DirectorySeparatorChar.ToString()).Replace(@"\", System.IO.Path.DirectorySeparatorChar.ToString());
            byte[] res = null;
            try
            {
                // Reads from the assembly that contains ReadMe, the same type whose namespace
                // supplied _root.
                System.Reflection.Assembly assembly = System.Reflection.Assembly.GetAssembly(typeof(Torverex.Content.ActionPad.Resources.html.ReadMe));

                using (System.IO.Stream stream = assembly.GetManifestResourceStream(temp))
                {
                    if (stream != null)
                    {
                        res = new byte[stream.Length];
                        stream.Read(res, 0, res.Length);
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure is logged and reported as null, which callers turn into a 404.
                _logger.Error("Reader -> _fromResources : error -> " + ex);
            }
            return res;
        }

        /// <summary>
        /// The MIME type defaults to whatever GetMimeType returns for null. The type of the
        /// transcoded file replaces it only when an image is served.
        /// </summary>
        private byte[] _fromLibrary(string url, out string mimeType)
        {
            mimeType = Torverex.Base.Utils.MimeTypeUtility.GetMimeType(null);
            // For example, "Media\<guid>" splits into ["Media", "<guid>"]. Segments after the
            // second are ignored.
            string[] items = url.Split(new char[] { System.IO.Path.DirectorySeparatorChar });
            if (items.Length > 1)
            {
                // A second segment that is not a GUID makes this constructor throw, and the
                // exception is not caught inside this method.
                Guid id = new Guid(items[1]);
                Torverex.Contracts.Internal.Content.IMediaLibraryItemInternal item = _mediaManager.FindById(id);
                if (item != null && item.ItemType == Torverex.Contracts.Content.MediaTopologyType.Still && item.Category == Torverex.Contracts.Content.MediaFileType.Image)
                {
                    Torverex.Contracts.Internal.Content.IMediaLibraryImageItemInternal image = (IMediaLibraryImageItemInternal)item;
                    mimeType = Torverex.Base.Utils.MimeTypeUtility.GetMimeType(image.TranscodedFilePath);
                    return _getContent(image.TranscodedFilePath);
                }
            }
            return null;
        }

        /// <summary>
        /// Resolves both paths to full form and checks the prefix without regard to case. An empty
        /// folder means the current directory, and any path-resolution exception yields false.
        /// </summary>
        private static bool _isWithinFolder(string folder, string path)
        {
            try
            {
                string root = System.IO.Path.GetFullPath(string.IsNullOrEmpty(folder) ? "." : folder);
                // The trailing separator stops sibling folders from matching. For example, root
                // "C:\css\" does not match "C:\css2\a.txt", while a bare "C:\css" would.
                if (!root.EndsWith(System.IO.Path.DirectorySeparatorChar.ToString(), StringComparison.Ordinal))
                {
                    root += System.IO.Path.DirectorySeparatorChar;
                }
                string full = System.IO.Path.GetFullPath(path);
                return full.StartsWith(root, StringComparison.OrdinalIgnoreCase);
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// FileShare.ReadWrite lets the file be read while another process has it open for writing.
        /// Any failure is traced and returns null.
        /// </summary>
        private byte[] _getContent(string path)
        {
            byte[] contents = null;
            try
            {
                using (
                    System.IO.FileStream stream = new System.IO.FileStream(path, System.IO.FileMode.Open, System.IO.FileAccess.Read,
                                                                            System.IO.FileShare.ReadWrite))
                {
                    contents = new byte[stream.Length];
                    stream.Read(contents, 0, contents.Length);
                }
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine("Reader -> _getContent : ex : " + ex.Message);
            }
            return contents;
        }
            
    }
    #endregion
 
    #region HttpServer AjaxApi
   
    /// <summary>
    /// Answers only the RefetchScript and ExecuteScript commands under its key, without
    /// authentication. Every other path gets a 404.
    /// </summary>
    internal sealed class ActionPadActionRequestHandler : SympholightCore.Http.Core.IHttpRequestHandler
    {
        public ActionPadActionRequestHandler()
        {
            SympholightCore.Http.Core.HttpServer.CheckForValidHandlerKey(Key);
        }
        public string Key
        {
            get { return @"/Ipad/Action/"; }
        }

        public bool RequiresAuthentication(SympholightCore.Http.Core.HttpServer server, string url)
        {
            return false;
        }

        public void Handle(SympholightCore.Http.Core.HttpContext context)
        {
             // Converts the path the same way as the main handler: slashes become separators, the
             // path is decoded, and the key length is removed.
             string url = Uri.UnescapeDataString(context.Request.Url.AbsolutePath.Replace('/', System.IO.Path.DirectorySeparatorChar)).Remove(0, Key.Length);
             if (url == "RefetchScript")
             {
                 context.SendAndClose("false", Torverex.Base.Utils.MimeTypeUtility.GetMimeType(url));
                 return;
             }
             if (url == "ExecuteScript")
             {
                 // Unlike the main handler's ExecuteScript, this branch ignores query parameters
                 // and sends the ApScript output directly, with the MIME type for null.
                 ApScript executor = new ApScript();
                 context.SendAndClose(executor.TransformText(), Torverex.Base.Utils.MimeTypeUtility.GetMimeType(null));
                 return;
             }
             context.CloseWithHttpError(System.Net.HttpStatusCode.NotFound);

        }
    }
    #endregion
}
