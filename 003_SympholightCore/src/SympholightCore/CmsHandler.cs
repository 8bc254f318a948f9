/*
 * Serves the "/api/" branch of the embedded HTTP server. Handle strips the key from the request
 * path and dispatches on what remains: the touch index page and its query modes, embedded
 * css/img/js resources, media library images, files under the media folder, and the stored JSON
 * settings of a named control. The constructor subscribes to five show manager events, which clear
 * m_LastShowLoaded when a load, open or create begins and set it to the show id when a load ends;
 * the getLoadedShowId query reports that field. Index HTML comes from ContentDataDictionary, where
 * GetActivateHtml must run before GetIndexFile. Anything not found is answered with 404.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Net;
using System.Reflection;
using log4net;
using Torverex.Base.Utils;
using Torverex.Contracts.Content;
using Torverex.Contracts.Internal.Content;
using Torverex.Contracts.Internal.ShowManagement.Persistence;
using Torverex.Content.ActionPad.Controls.ContentModel;
using Torverex.Content.ActionPad.Resources.html;
using Torverex.Content.MediaLibrary;
using Torverex.Content.Model;
using SympholightCore.Http.Core;

namespace SympholightCore
{
	/// <summary>
	/// all mime types: https://developer.mozilla.org/en/Complete_list_of_MIME_types
	/// </summary>
	internal sealed class CmsHandler : IHttpRequestHandler
	{
        #region data members

	    /// <summary>
	    /// Namespace of ReadMe, used as the leading part of every manifest resource name that
	    /// GetResourceStream looks up.
	    /// </summary>
	    private readonly string m_SourceFolder;
	    private readonly RuntimeContent m_Content;
	    private readonly MediaManager m_MediaManager;
	    private readonly IShowFileManager m_ShowFileManager;
	    /// <summary>
	    /// Root folder for "FC" requests; IsInsideFolder keeps every resolved file path beneath it.
	    /// </summary>
	    private readonly string m_MediaFolder;
	    /// <summary>
	    /// One instance serves every request and keeps the HTML and text data from the most recent
	    /// GetActivateHtml call.
	    /// </summary>
	    private readonly ContentDataDictionary m_ContentDataDictionary;
	    private ILog m_Logger;
	    /// <summary>
	    /// Guid.Empty before any show has loaded and while a load, open or create is in progress;
	    /// otherwise the id of the last show that finished loading. Clients polling getLoadedShowId
	    /// can wait for a non-empty value.
	    /// </summary>
	    private Guid m_LastShowLoaded;

	    /// <summary>
	    /// A load is starting, so the previous id no longer describes the open show.
	    /// </summary>
	    private void OnPrepareLoad(object sender, EventArgs e)
	    {
	        m_LastShowLoaded = Guid.Empty;
	    }

	    private void OnShowOpening(object sender, CancelEventArgs e)
	    {
	        m_LastShowLoaded = Guid.Empty;
	    }

	    private void OnShowCreating(object sender, CancelEventArgs e)
	    {
	        m_LastShowLoaded = Guid.Empty;
	    }

	    /// <summary>
	    /// The show manager's ShowId is read only after loading completes, so the reported id
	    /// matches the finished show.
	    /// </summary>
	    private void OnFinishLoad(object sender, EventArgs e)
	    {
	        m_LastShowLoaded = m_ShowFileManager.ShowId;
	    }

	    private void OnShowLoaded(object sender, EventArgs e)
	    {
	        m_LastShowLoaded = m_ShowFileManager.ShowId;
	    }

	    #endregion

		#region public members

		/// <summary>
		/// The namespace check comes before any field that depends on it is used, so a ReadMe type
		/// in the global namespace fails at construction with InvalidOperationException instead of
		/// later inside GetResourceStream.
		/// </summary>
		public CmsHandler(RuntimeContent content,
							MediaManager mediaManager,
                            IShowFileManager showFileManager,
							string mediaFolder)
		{
			m_Logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
		    m_LastShowLoaded = Guid.Empty;
			m_SourceFolder = typeof(ReadMe).Namespace;
			if (m_SourceFolder == null)
			    throw new InvalidOperationException("Failed to get namespace of ReadMe assembly.");
			m_Content = content;
			m_MediaManager = mediaManager;
			m_ShowFileManager = showFileManager;
            m_MediaFolder = mediaFolder;
            // Built over the same RuntimeContent as this handler, so generated index pages reflect
            // the live content objects.
            m_ContentDataDictionary = new ContentDataDictionary(m_Content);

			// verify the Key does not contain a '/'
			HttpServer.CheckForValidHandlerKey(Key);

		    // All five handlers write only m_LastShowLoaded; three clear it and two copy ShowId.
		    m_ShowFileManager.PrepareLoad += OnPrepareLoad;
		    m_ShowFileManager.FinishLoad += OnFinishLoad;
            m_ShowFileManager.ShowOpening += OnShowOpening;
            m_ShowFileManager.ShowCreating += OnShowCreating;
            m_ShowFileManager.ShowLoaded += OnShowLoaded;
		}

		/// <summary>
		/// Handle removes exactly Key.Length (5) characters from each request path, so the prefix
		/// length here and that removal must agree.
		/// </summary>
		public string Key
		{
			get
			{
				return "/api/";
			}
		}

		/// <summary>
		/// Determines whether the specified URL requires authentication to be processed by the
		/// handler in this class.
		/// </summary>
		/// <param name="server">The server.</param>
		/// <param name="url">The URL.</param>
		/// <returns></returns>
		public bool RequiresAuthentication(HttpServer server, string url)
		{
			// we dont allow authentication
			return false;
		}

		/// <summary>
		/// Handle all incoming requests for the specified Project.
		/// </summary>
		public void Handle(HttpContext context)
		{
			// There is no reason for the path to be longer or shorter than the key should be
			// but just in case...
			string wwwpath = context.Request.Url.AbsolutePath;
			// Replacing a too-short path with the key keeps Remove(0, Key.Length) from throwing.
			// For example "/api" (4 characters) becomes "/api/", which leaves an empty remainder.
			if (wwwpath.Length < Key.Length)
				wwwpath = Key;

			// I'm using "/" as path separator not to confuse ppl, but server passes Path.DirectorySeparatorChar
			// so we have to be compatible.
            string path = Uri.UnescapeDataString(wwwpath.Replace('/', Path.DirectorySeparatorChar)).Remove(0, Key.Length);

			// An empty remainder replies with the literal text "index.html" as plain text, not
			// with the page itself.
			if (path == "")
			{
				context.SendAndClose("index.html", "text/plain");
			}
			else if (path == "index.html")
			{
                // Defaults select the first active content object; index -1 is only used once an
                // activateIndex key switches to positional mode.
                bool bParameterActivateContentAtIndex = true;
			    int iActivateContents = -1;
			    bool bGetActiveScreenIndex = false; 
			    bool bGetShowIdOnLoaded = false;
			    NameValueCollection queryCollection = context.Request.QueryString;
			    // Each key is compared case-insensitively with all three names, so one request can
			    // set several flags.
			    if (queryCollection.HasKeys())
			    {
			        for (int i = 0; i < queryCollection.Count; i++)
			        {
			            string key = queryCollection.GetKey(i);
			            if (String.Compare(key, "activateIndex", StringComparison.OrdinalIgnoreCase) == 0)
			            {
			                // Positional mode is switched on as soon as the key is present, even
			                // if its value fails to parse. In that case the index stays -1, and no
			                // content is selected.
			                bParameterActivateContentAtIndex = false;
			                string[] args = queryCollection.GetValues(i);
			                if (args != null)
			                {
			                    try
			                    {
			                        // Only the first value is used. "2" gives 2, while "abc" or a
			                        // value beyond Int32 throws and is caught below, leaving -1.
			                        iActivateContents = Convert.ToInt32(args[0], CultureInfo.InvariantCulture);
			                    }
			                    catch (System.Exception e)
			                    {
			                        System.Diagnostics.Trace.WriteLine("Failed to convert index argument. Error is " + e.Message);
			                    }
			                }
			            }
                        if (String.Compare(key, "activeScreenIndex", StringComparison.OrdinalIgnoreCase) == 0)
			            {
			                bGetActiveScreenIndex = true;
			            }
                        if (String.Compare(key, "getLoadedShowId", StringComparison.OrdinalIgnoreCase) == 0)
			            {
			                bGetShowIdOnLoaded = true;
			            }
			       }
			    }

			    string data;
                // Precedence: activeScreenIndex wins over getLoadedShowId, which wins over
                // building the full page.
                if (bGetActiveScreenIndex)
			    {
			        data = GetActiveScreenIndex(bParameterActivateContentAtIndex, iActivateContents);
			        context.SendAndClose(data, MimeTypeUtility.GetMimeType(path));
			        return;
			    }
                if(bGetShowIdOnLoaded)
			    {
			        // Guid's default string form is sent, which is all zeros until a show finishes
			        // loading.
			        context.SendAndClose(Convert.ToString(m_LastShowLoaded), MimeTypeUtility.GetMimeType(path));
			        return;
			    }
			    // Fills the dictionary for the selected content and returns the assembled page.
			    data = GetContentBuilderInfo(bParameterActivateContentAtIndex, iActivateContents);

			    // The static IndexPage is the fallback when no page text was produced.
			    if (String.IsNullOrEmpty(data))
			    {
			        IndexPage indexPage = new IndexPage();
			        data = indexPage.TransformText();
			    }

			    context.SendAndClose(data, MimeTypeUtility.GetMimeType(path));
			}
			else if (path.StartsWith("css", StringComparison.Ordinal))	// css
			{
				// For "css\cbthemes.dark.css" the resource name becomes the namespace, then
				// ".css.cbthemes.dark.css"; a null result means there is no such resource or it
				// could not be read.
				byte[] data = GetResourceStream(path);
				if (data == null)
				{
					context.CloseWithHttpError(HttpStatusCode.NotFound);
					return;
				}

				context.SendAndClose(data, MimeTypeUtility.GetMimeType(path));
			}
			else if (path.StartsWith("img", StringComparison.Ordinal))	// images
			{
				byte[] data = GetResourceStream(path);
				if (data == null)
				{
					context.CloseWithHttpError(HttpStatusCode.NotFound);
					return;
				}

				context.SendAndClose(data, MimeTypeUtility.GetMimeType(path));
			}
            else if (path.StartsWith("js", StringComparison.Ordinal))    // js
            {
                byte[] data = GetResourceStream(path);
                if (data == null)
                {
                    context.CloseWithHttpError(HttpStatusCode.NotFound);
                    return;
                }

                context.SendAndClose(data, MimeTypeUtility.GetMimeType(path));
            }
            else if (path.StartsWith("media", StringComparison.Ordinal))	// media store items
			{
				// we expect a format of media/GUID/extension, which should be mapped to the relative path in our media system, which could look like media/voice/MediaLib01_Item00
				string mimeType;
				// mimeType is set by GetMediaStoreStream even when it returns null, but it is only
				// used on success.
				byte[] data = GetMediaStoreStream(path, out mimeType);
				if (data == null)
				{
					context.CloseWithHttpError(HttpStatusCode.NotFound);
					return;
				}

				context.SendAndClose(data, mimeType);
			}
			else if (path.StartsWith("FC", StringComparison.Ordinal)) // fileComponent items
			{
				// The remainder keeps its "FC" segment, so files are read from the "FC" subfolder
				// of m_MediaFolder.
				string fullFilePath = Path.Combine(m_MediaFolder, path);
				// Rejects remainders that resolve outside the media folder, for example ones
				// climbing out through "..", before any file is opened.
				if (!IsInsideFolder(m_MediaFolder, fullFilePath))
				{
					context.CloseWithHttpError(HttpStatusCode.NotFound);
					return;
				}
				byte[] bytes = LoadStreamContent(fullFilePath);
				if (bytes == null)
				{
					context.CloseWithHttpError(HttpStatusCode.NotFound);
					return;
				}

				context.SendAndClose(bytes, MimeTypeUtility.GetMimeType(path));
			}
            else if (path.StartsWith("app", StringComparison.Ordinal))
            {
                // The file name without its extension doubles as the control id, e.g.
                // "app/ApButton3.json" gives "ApButton3", and its prefix picks the control class.
                string fileName = Path.GetFileNameWithoutExtension(path);
                ContentClass appType = null;
                if (fileName.StartsWith("ApTabPage", StringComparison.Ordinal))
                {
                    appType = ApTab.Class;
                }
                else if (fileName.StartsWith("ApButton", StringComparison.Ordinal))
                {
                    appType = ApButton.Class;
                }
                else if (fileName.StartsWith("ApToggleButton", StringComparison.Ordinal))
                {
                    appType = ApToggleButton.Class;
                }
                else if (fileName.StartsWith("ApImage", StringComparison.Ordinal))
                {
                    appType = ApImage.Class;
                }
                else if (fileName.StartsWith("ApColorPickerWheel", StringComparison.Ordinal))
                {
                    // ApColorPickerWheel must be tested before ApColorPicker, because
                    // "ApColorPicker" is also a prefix of every wheel id and would claim it first.
                    appType = ApColorPickerWheel.Class;
                }
                else if (fileName.StartsWith("ApColorPicker", StringComparison.Ordinal))
                {
                    appType = ApColorPicker.Class;
                }
                else if (fileName.StartsWith("ApLabel", StringComparison.Ordinal))
                {
                    appType = ApLabel.Class;
                }
                else if (fileName.StartsWith("ApIFrame", StringComparison.Ordinal))
                {
                    appType = ApIFrame.Class;
                }
                else if (fileName.StartsWith("ApSlider", StringComparison.Ordinal))
                {
                    appType = ApSlider.Class;
                }
                string appConfiguration = "";
                if (appType != null)
                {
                    // Linear scan over all instances of the chosen class; the first whose id
                    // property equals the whole file name supplies the settings.
                    List<RuntimeContentObject> apList = m_Content.GetAllInstances(appType);
                    foreach (var appObj in apList)
                    {
                        if (appObj.GetPropertyValue(ApBasic.PropertyId) == fileName)
                        {
                            appConfiguration = appObj.GetPropertyValue(ApBasic.PropertySettings);
                            break;
                        }
                    }
                } 
                // An unknown prefix, no matching id, and empty settings all end here with 404.
                if (String.IsNullOrEmpty(appConfiguration))
                {
				    context.CloseWithHttpError(HttpStatusCode.NotFound);
				    return;
                }
				// The stored settings string is sent unchanged as the JSON body.
				context.SendAndClose(appConfiguration, "application/json");
            }
			else
			{
				context.CloseWithHttpError(HttpStatusCode.NotFound);
				return;
			}
		}

		#endregion

		#region non-public members

		/// <summary>
		/// Order matters: GetActivateHtml fills the HTML and text data that GetIndexFile then
		/// reads.
		/// </summary>
		private string GetContentBuilderInfo(bool isActivateByIndex, int index)
		{
			m_ContentDataDictionary.GetActivateHtml(isActivateByIndex, index);
			return m_ContentDataDictionary.GetIndexFile();
		}

		/// <summary>
		/// Returns "&lt;content class display name&gt;/&lt;object id&gt;/&lt;settings
		/// identifier&gt;" for the selected content object, or an empty string when nothing is
		/// selected. With three content objects and index 1, the second object's id is used; -1 or
		/// 3 yields "".
		/// </summary>
		private string GetActiveScreenIndex(bool isActivateByIndex, int index)
		{
			string jsonResult = "";

			List<RuntimeContentObject> apList = m_Content.GetAllInstances(ApContent.Class);

			if (isActivateByIndex)
			{
				foreach (var appObj in apList)
				{
					// Only an object whose Type equals ApContent.Type and whose active flag is set
					// qualifies; the first one found wins.
					if (appObj.Type == ApContent.Type && appObj.GetPropertyValue(ApContent.PropertyActive))
					{
						jsonResult = ApContent.Type.ContentClass.DisplayName + "/" + appObj.ID.ToString() + "/" + ApContent.PropertySettings.Identifier;
						break;
					}
				}
			}
			else
			{
				if (index >= 0 && index < apList.Count)
				{
					jsonResult = ApContent.Type.ContentClass.DisplayName + "/" + apList[index].ID.ToString() + "/" + ApContent.PropertySettings.Identifier;
				}
			}

			return jsonResult;
		}

		/// <summary>
		/// Get a stream out of static HTML/CSS files.
		/// </summary>
		private byte[] GetResourceStream(string path)
		{
			// namespace / folders jump
			path = m_SourceFolder + "." + path;
			// folder delimiter cant contain '\' or '/", so we replace it with '.' which is kind of the convention for actionpad code.
			string cleanPath = path.Replace(@"\", ".").Replace("/", ".");

			// Stays null when the resource is missing or reading fails; callers turn null into
			// 404.
			byte[] stream = null;

			try
			{
                // Resources are looked up in the assembly that defines ReadMe, matching the
                // namespace prefix taken in the constructor.
                Assembly assembly = Assembly.GetAssembly(typeof(ReadMe));
				using (Stream fs = assembly.GetManifestResourceStream(cleanPath))
				{
					if (fs != null)
					{
						// The buffer is sized to the whole stream length and filled with one Read
						// call.
						stream = new byte[fs.Length];
						fs.Read(stream, 0, stream.Length);
					}
				}
			}
			catch (Exception ex)
			{
                // Exceptions are logged and swallowed, so callers see only a null result.
                m_Logger.Error("GetResourceStream ErrorInfo:" + ex);
			}

			return stream;
		}

		/// <summary>
		/// The remainder is split on the platform separator, and its second segment must be the
		/// media item's Guid, as in media\&lt;guid&gt;\png.
		/// </summary>
		private byte[] GetMediaStoreStream(string path, out string mimeType)
		{
			mimeType = MimeTypeUtility.GetMimeType(null);

			string[] comps = path.Split(Path.DirectorySeparatorChar);
			if (comps.Length > 1)
			{
				Guid id = new Guid(comps[1]);
				IMediaLibraryItemInternal item = m_MediaManager.FindById(id);
				// Only source-category image items are served, and the bytes come from their
				// transcoded file; any other item, or an unknown id, returns null.
				if (item != null && item.ItemType == MediaTopologyType.Image && item.Category == MediaFileType.Source)
				{
					IMediaLibraryImageItemInternal image = (IMediaLibraryImageItemInternal)item;
					mimeType = MimeTypeUtility.GetMimeType(image.TranscodedFilePath);
					return LoadStreamContent(image.TranscodedFilePath);
				}
			}

			return null;
		}

		/// <summary>
		/// Determines whether the resolved file lies within the given folder.
		/// </summary>
		private static bool IsInsideFolder(string folder, string file)
		{
			try
			{
				// An empty folder resolves to the current directory. The trailing separator added
				// below stops "C:\media" from accepting "C:\media2\x".
				string baseFull = Path.GetFullPath(string.IsNullOrEmpty(folder) ? "." : folder);
				if (!baseFull.EndsWith(Path.DirectorySeparatorChar.ToString(), StringComparison.Ordinal))
					baseFull += Path.DirectorySeparatorChar;
				string fileFull = Path.GetFullPath(file);
				// The comparison ignores case. Any exception from path resolution, such as invalid
				// characters, is caught below and counts as outside.
				return fileFull.StartsWith(baseFull, StringComparison.OrdinalIgnoreCase);
			}
			catch (Exception ex)
			{
				Trace.WriteLine("IsInsideFolder ErrorInfo:" + ex.Message);
				return false;
			}
		}

		/// <summary>
		/// Loads a file's content into a byte array
		/// </summary>
		private static byte[] LoadStreamContent(string file)
		{
			// Stays null on any failure, such as a missing file or denied access; the failure is
			// only traced.
			byte[] data = null;

			try
			{
				// FileShare.ReadWrite lets the file be read while another process still has it
				// open for writing.
				using (FileStream file_stream = new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
				{
					data = new byte[file_stream.Length];
					file_stream.Read(data, 0, data.Length);
				}
			}
			catch (Exception ex)
			{
				Trace.WriteLine("GetProjectResourceStream ErrorInfo:" + ex.Message);
			}

			return data;
		}

        #endregion

    }
}
