/*
 * Serves the show web remote over HTTP. Handle rewrites the request path with backslashes and
 * picks a branch by exact match or prefix. It answers with a meta redirect, show data as JSON or
 * text, embedded resources, media-library images, files from the downloads folder or control
 * settings, and otherwise with a 404. Show data comes from the RuntimeContent passed in, either
 * through one ShowDataResponse instance that is re-prepared for each default data request, or
 * through WebResponse. Show file manager events keep _currentShowId in step, so the ios query
 * returns the loaded show's ID, or Guid.Empty while a show is being created, opened or loaded.
 */
namespace Pelvitro.Sympholight_Media_Gateway.TextTemplating.Resources.HTML;

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Net;
using System.Reflection;

using Torverex.Base.Utils;
using Torverex.Content.ActionPad.Controls.ContentModel;
using Torverex.Content.MediaLibrary;
using Torverex.Content.Model;
using Torverex.Contracts.Content;
using Torverex.Contracts.Internal.Content;
using Torverex.Contracts.Internal.ShowManagement.Persistence;

using log4net;

using SympholightCore.Http.Core;



/// <summary>
/// A server request handler that returns info about the current show.
/// </summary>
internal sealed class ShowRequestHandler : IHttpRequestHandler
{
    /// <summary>
    /// One log4net logger for the declaring type; it is used only when reading an embedded resource
    /// throws.
    /// </summary>
    static private readonly ILog Logger = LogManager.GetLogger(
            MethodBase.GetCurrentMethod().DeclaringType);

    /// <summary>
    /// Set to Guid.Empty by ShowCreating, ShowOpening and PrepareLoad, and to the manager's ShowId
    /// by ShowLoaded or FinishLoad; the ios data query returns it as text.
    /// </summary>
    private Guid _currentShowId = Guid.Empty;

    private void ShowFileManager_ShowCreating(object sender, CancelEventArgs e)
    {
        _currentShowId = Guid.Empty;
    }

    private void ShowFileManager_ShowOpening(object sender, CancelEventArgs e)
    {
        _currentShowId = Guid.Empty;
    }

    private void ShowFileManager_PrepareLoad(object sender, EventArgs e)
    {
        _currentShowId = Guid.Empty;
    }

    private void ShowFileManager_ShowLoaded(object sender, EventArgs e)
    {
        _currentShowId = _showManager.ShowId;
    }

    private void ShowFileManager_FinishLoad(object sender, EventArgs e)
    {
        _currentShowId = _showManager.ShowId;
    }

    private readonly string _html;
    private readonly RuntimeContent _runtimeContent;         // the current show
    private readonly MediaManager _mediaManager;
    private readonly IShowFileManager _showManager;
    private readonly string _appPath;
    private readonly ShowDataResponse _dataResponse;


    /// <summary>
    /// Gets the URL key for this simple handler.
    /// </summary>
    public string Key { get { return ""; } }

    /// <summary>
    /// Determines whether a URL requires user authentication.
    /// </summary>
    public bool RequiresAuthentication(HttpServer server, string url)
    {
        // never requires authentication
        return false;
    }

    /// <summary>
    /// Constructs the handler.
    /// </summary>
    /// <param name="runtimeContent">Runtime content.</param>
    /// <param name="mediaManager">Media manager - used for media images.</param>
    /// <param name="showManager">Show persistence manager - used for show load and unload events.</param>
    /// <param name="appPath">Application path - used for downloads.</param>
    public ShowRequestHandler(RuntimeContent runtimeContent, MediaManager mediaManager, IShowFileManager showManager, string appPath)
    {
        // Namespace of ReadMe, the prefix GetResource puts before every manifest resource name;
        // Type.Namespace is null for a type declared outside a namespace, hence the throw.
        var assembly = typeof(Torverex.Content.ActionPad.Resources.html.ReadMe).Namespace;
        if (assembly == null)
        {
            throw new InvalidOperationException("Error type has no assembly.");
        }
        _html = assembly;

        _runtimeContent = runtimeContent;
        _mediaManager = mediaManager;
        _showManager = showManager;
        _appPath = appPath;

        // One ShowDataResponse is reused for every request; Response calls Prepare on it again
        // before each GetResponse, so its selection follows the latest query.
        _dataResponse = new ShowDataResponse(_runtimeContent);

        HttpServer.CheckForValidHandlerKey(Key);

        // These subscriptions are the only thing that moves _currentShowId; without them the ios
        // query would keep returning Guid.Empty.
        _showManager.PrepareLoad += ShowFileManager_PrepareLoad;
        _showManager.FinishLoad += ShowFileManager_FinishLoad;

        _showManager.ShowOpening += ShowFileManager_ShowOpening;
        _showManager.ShowCreating += ShowFileManager_ShowCreating;
        _showManager.ShowLoaded += ShowFileManager_ShowLoaded;
    }


    /// <summary>
    /// Handle the request.
    /// </summary>
    public void Handle(HttpContext context)
    {
        var absolutePath = context.Request.Url.AbsolutePath;

        // Keeps Remove(0, Key.Length) below from throwing when the path is shorter than the key.
        if (absolutePath.Length < Key.Length)
        {
            absolutePath = Key;
        }

        string urlPath = null;

        // Slashes become '\' (not the platform separator, which under Mono is '/') before
        // percent-decoding, so the branches below compare paths such as \data and \html\.
        urlPath = Uri.UnescapeDataString(
                    absolutePath.Replace('/', '\\')).Remove(0, Key.Length);

        // The root path gets a zero-delay meta refresh to the web UI index page instead of an HTTP
        // redirect status.
        if (urlPath == @"\")
        {

            context.SendAndClose(@"<meta http-equiv=""refresh"" content=""0; url=/sympholight/webui/index.html"" />", MimeTypeUtility.MimeTextHtml);
        }
        else if (urlPath == @"\data")
        {
            // get data
            var isActive = true;
            // -1 means no index; it stays -1 if the index value fails to parse, and both Response
            // and WebResponse then select no active content.
            var optionalIndex = -1;
            var webOnly = false;
            var iosOnly = false;

            var qs = context.Request.QueryString;
            if (qs.HasKeys())
            {
                // iterate through query string
                for (var count = 0; count < qs.Count; count++)
                {
                    var key = qs.GetKey(count);
                    // Keys match case-insensitively. Any index key switches from the active UI to
                    // selection by position, even if its value is missing or bad. For example,
                    // ?index=2 gives isActive false and optionalIndex 2, while ?index=x is traced
                    // and leaves -1. Only the first value of a repeated key is read.
                    if (string.Compare(key, "index", StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        isActive = false;
                        var indexValues = qs.GetValues(count);
                        if (indexValues != null)
                        {
                            try
                            {
                                optionalIndex = Convert.ToInt32(indexValues[0], CultureInfo.InvariantCulture);
                            }
                            catch (Exception ex)
                            {
                                Trace.WriteLine("Unknown remote view index for data: " + ex.Message);
                            }
                        }
                    }
                    if (string.Compare(key, "web", StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        webOnly = true;
                    }
                    if (string.Compare(key, "ios", StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        iosOnly = true;
                    }
                }
            }

            string data;
            // If both web and ios are present, web wins; web sends a semicolon-joined descriptor,
            // ios the current show ID, and neither sends the full JSON.
            if (webOnly)
            {
                data = WebResponse(isActive, optionalIndex);
                context.SendAndClose(data, MimeTypeUtility.GetMimeType(urlPath));
            }
            else if (iosOnly)
            {
                data = Convert.ToString(_currentShowId);
                context.SendAndClose(data, MimeTypeUtility.GetMimeType(urlPath));
            }
            else
            {
                data = Response(isActive, optionalIndex);
                // When Response gives null or empty text, the fixed sample JSON of GatewayTemplate
                // is sent instead.
                if (string.IsNullOrEmpty(data))
                {
                    var gateway = new GatewayTemplate();
                    data = gateway.TransformText();
                }
                context.SendAndClose(data, MimeTypeUtility.GetMimeType(urlPath));
            }
        }
        else if (urlPath.StartsWith(@"\html\", StringComparison.Ordinal))
        {
            // get from resources
            var content = GetResource(urlPath);

            // GetResource returns null both for a missing resource and after a logged read error,
            // and either case becomes a 404; the media and js branches below work the same way.
            if (content == null)
            {
                context.CloseWithHttpError(HttpStatusCode.NotFound, null);
            }
            else
            {
                context.SendAndClose(content, MimeTypeUtility.GetMimeType(urlPath));
            }
        }
        else if (urlPath.StartsWith(@"\media\", StringComparison.Ordinal))
        {
            // get from resources
            var content = GetResource(urlPath);

            if (content == null)
            {
                context.CloseWithHttpError(HttpStatusCode.NotFound, null);
            }
            else
            {
                context.SendAndClose(content, MimeTypeUtility.GetMimeType(urlPath));
            }

        }
        else if (urlPath.StartsWith(@"\js\", StringComparison.Ordinal))
        {
            // get from resources
            var content = GetResource(urlPath);

            if (content == null)
            {
                context.CloseWithHttpError(HttpStatusCode.NotFound, null);
            }
            else
            {
                context.SendAndClose(content, MimeTypeUtility.GetMimeType(urlPath));
            }
        }
        else if (urlPath.StartsWith(@"\images\", StringComparison.Ordinal))
        {
            string mimeType;
            // get from media library by ID (GUID)
            var content = GetContent(urlPath, out mimeType);

            // On a miss, mimeType keeps the GetMimeType(null) default, but a 404 is sent anyway.
            if (content == null)
            {
                context.CloseWithHttpError(HttpStatusCode.NotFound, null);
            }
            else
            {
                context.SendAndClose(content, mimeType);
            }
        }
        else if (urlPath.StartsWith(@"\downloads\", StringComparison.Ordinal))
        {
            // get from download subfolder
            var filePath = ResolveDownloadPath(urlPath);
            // ResolveDownloadPath gives null for a path outside the downloads folder or one that
            // cannot be resolved, and LoadFile gives null for a file it cannot read; both end in a
            // 404.
            var content = filePath == null ? null : LoadFile(filePath);

            if (content == null)
            {
                context.CloseWithHttpError(HttpStatusCode.NotFound, null);
            }
            else
            {
                context.SendAndClose(content, MimeTypeUtility.GetMimeType(urlPath));
            }
        }
        else if (urlPath.StartsWith(@"\download\", StringComparison.Ordinal))
        {
            // get from files properties

            // parse file type and ID
            var fileName = Path.GetFileNameWithoutExtension(urlPath);

            // find control type
            ContentClass findClass = null;
            // The file name's prefix picks the control class, and the whole name, prefix included,
            // must then equal a control's Id. Where '\' is a directory separator,
            // \download\btn3.txt gives btn3, ApButton.Class and the settings of the button whose
            // Id is btn3. An unmatched prefix leaves findClass null and produces a 404.
            if (fileName.StartsWith("tab", StringComparison.Ordinal))
            {
                findClass = ApTab.Class;
            }
            else if (fileName.StartsWith("btn", StringComparison.Ordinal))
            {
                findClass = ApButton.Class;
            }
            else if (fileName.StartsWith("tb", StringComparison.Ordinal))
            {
                findClass = ApToggleButton.Class;
            }
            else if (fileName.StartsWith("img", StringComparison.Ordinal))
            {
                findClass = ApImage.Class;
            }
            else if (fileName.StartsWith("cp", StringComparison.Ordinal))
            {
                findClass = ApColorPickerWheel.Class;
            }
            else if (fileName.StartsWith("rgb", StringComparison.Ordinal))
            {
                findClass = ApColorPicker.Class;
            }
            else if (fileName.StartsWith("lbl", StringComparison.Ordinal))
            {
                findClass = ApLabel.Class;
            }
            else if (fileName.StartsWith("ifr", StringComparison.Ordinal))
            {
                findClass = ApIFrame.Class;
            }
            else if (fileName.StartsWith("sld", StringComparison.Ordinal))
            {
                findClass = ApSlider.Class;
            }

            var data = "";
            if (findClass != null)
            {
                // find id
                var modules = _runtimeContent.GetAllInstances(findClass);
                foreach (var module in modules)
                {
                    // The first control whose Id equals the file name wins.
                    if (module.GetPropertyValue(ApBasic.PropertyId) == fileName)
                    {
                        data = module.GetPropertyValue(ApBasic.PropertySettings);
                        break;
                    }
                }
            }

            // A control that is found but has empty settings is answered like no match.
            if (string.IsNullOrEmpty(data))
            {
                // emit 404
                context.CloseWithHttpError(HttpStatusCode.NotFound, null);
            }
            else
            {
                context.SendAndClose(data, MimeTypeUtility.MimeTextPlain);
            }
        }
        else
        {
            // emit 404
            context.CloseWithHttpError(HttpStatusCode.NotFound, null);
        }
    }

    /// <summary>
    /// Returns a data response string on activeUI or (current/selected) tab change.
    /// </summary>
    /// <param name="isActive">The Active UI should be displayed (overrides name).</param>
    /// <param name="index">The active UI index (0 is first), used if isActive is false.</param>
    private string Response(bool isActive, int index)
    {
        // Prepare must run before GetResponse, because it reselects the active content and
        // rebuilds the replace map from the current RuntimeContent.
        _dataResponse.Prepare(isActive, index);
        return _dataResponse.GetResponse();
    }

    // Returns a "content" string for this project: includes names of the top-level - used for web remote.
    private string WebResponse(bool isActive, int index)
    {
        // The result has the form class display name;content object ID;settings property
        // identifier. It stays empty when no content is active or the index is out of range, as
        // with the -1 left by a missing or bad index value.
        var response = "";
        var content = _runtimeContent.GetAllInstances(ApContent.Class);
        if (isActive)
        {
            // get the active UI
            foreach (RuntimeContentObject contentObject in content)
            {
                if (contentObject.Type == ApContent.Type && contentObject.GetPropertyValue(ApContent.PropertyActive))
                {
                    // Only the first active ApContent object is used.
                    response = ApContent.Type.ContentClass.DisplayName + ";" +
                        contentObject.ID + ";" +
                        ApContent.PropertySettings.Identifier;
                    break;
                }
            }
        }
        else if (index >= 0 && index < content.Count)
        {
            response = ApContent.Type.ContentClass.DisplayName + ";" +
                        content[index].ID + ";" +
                        ApContent.PropertySettings.Identifier;
        }
        return response;
    }

    /// <summary>
    /// Returns a resource from the HTML namespace.
    /// </summary>
    private byte[] GetResource(string name)
    {
        // The request path is appended to the ReadMe namespace, and backslashes and semicolons
        // become dots, giving the dotted form of manifest resource names in the assembly that
        // holds ReadMe.
        name = _html + @"\" + name;
        var resourcePath = name.Replace(@"\", @".").Replace(";", @".");

        byte[] data = null;
        try
        {
            var typeByName = Assembly.GetAssembly(typeof(Torverex.Content.ActionPad.Resources.html.ReadMe));
            using (Stream stream = typeByName.GetManifestResourceStream(resourcePath))
            {
                // A null stream means no resource of that name exists; data then stays null and
                // the caller answers with a 404.
                if (stream != null)
                {
                    data = new byte[stream.Length];
                    stream.Read(data, 0, data.Length);
                }
            }
        }
        catch (Exception ex)
        {
            Logger.Error("Web request cannot locate HTML resource: " + ex);
        }
        return data;
    }

    private byte[] GetContent(string name, out string mimeType)
    {
        // Default MIME type, kept when no image is found.
        mimeType = MimeTypeUtility.GetMimeType(null);

        // relative path with media ID first
        var subPath = name.Split('\\');
        // Splitting \images\<id>\... on '\' gives an empty first part, then images, then the media
        // ID at index 2; new Guid throws FormatException if that segment is not a GUID.
        if (subPath.Length > 2)
        {
            // get media from library
            var mediaId = new Guid(subPath[2]);
            IMediaLibraryItemInternal mediaItem = _mediaManager.FindById(mediaId);
            if (mediaItem != null)
            {
                // Only image items with category None are served; any other type or category falls
                // through to null and a 404.
                if (mediaItem.ItemType == MediaTopologyType.Image && mediaItem.Category == MediaFileType.None)
                {
                    var libraryItem = (IMediaLibraryImageItemInternal)mediaItem;

                    // get mime-type from library file
                    mimeType = MimeTypeUtility.GetMimeType(libraryItem.TranscodedFilePath);

                    // return file stream
                    return LoadFile(libraryItem.TranscodedFilePath);
                }
            }
        }
        return null;
    }

    /// <summary>
    /// Resolves a download URL path to a file inside the download subfolder.
    /// </summary>
    private string ResolveDownloadPath(string urlPath)
    {
        try
        {
            // The trailing separator makes a sibling such as downloads2 fail the prefix test. A
            // path is returned only if its fully resolved form lies under this root, compared
            // case-insensitively, so ..\ segments that climb out give null.
            var root = Path.GetFullPath(Path.Combine(_appPath, "downloads")).TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
            var fullPath = Path.GetFullPath(Path.Combine(_appPath, urlPath.TrimStart(Path.DirectorySeparatorChar)));
            return fullPath.StartsWith(root, StringComparison.OrdinalIgnoreCase) ? fullPath : null;
        }
        catch (Exception ex)
        {
            // Any failure from GetFullPath or Combine, such as illegal path characters, is traced
            // and treated as not found.
            Trace.WriteLine("Cannot load file: " + ex.Message);
            return null;
        }
    }

    /// <summary>
    /// Load a file from path.
    /// </summary>
    private static byte[] LoadFile(string path)
    {
        byte[] data = null;
        try
        {
            // FileShare.ReadWrite lets the read succeed while another process holds the file open
            // for reading or writing.
            using (var fileStream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                data = new byte[fileStream.Length];
                fileStream.Read(data, 0, data.Length);
            }
        }
        catch (Exception ex)
        {
            // Any failure to open or read is traced and returns null, which callers turn into a
            // 404.
            Trace.WriteLine("Cannot load file: " + ex.Message);
        }
        return data;
    }

}
