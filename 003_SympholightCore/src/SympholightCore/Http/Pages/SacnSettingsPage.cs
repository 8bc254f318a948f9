/*
 * Shows and saves the sACN settings. The interface members forward to the public GetPages, which
 * applies posted checkbox values to the configuration, saves it, and always renders the current
 * values as JSON.
 */
using System;
using System.Collections.Specialized;
using System.Net;
using Torverex.Contracts.Internal;
using log4net;
using SympholightCore.Http.Core;
using SettingsPage = A.IMenuModule;
using EPage = A.MenuResult;
using UPage = A.Menu;
using HttpPage = A.PageResult;

namespace SympholightCore.Http.Pages
{
	/// <summary>
	/// Displays sACN settings
	/// </summary>
	internal class SacnSettingsPage : SettingsPage
	{
		/// <summary>
		/// Constructor
		/// </summary>
		public SacnSettingsPage(ISympholightConfigurationInternal config, IPathHelper paths)
		{
			Title = Loc.Strings.BrowserUiSacnText;
			Uri = Loc.Strings.BrowserUiSacnUrl;
			m_config = config;
			m_paths = paths;
		}

		/// <summary>
		/// 
		/// </summary>
		public string Title { get; private set; }
		/// <summary>
		/// 
		/// </summary>
        public string Uri { get; private set; }

        /// <summary>
        /// 
        /// </summary>
        public bool IsTopLevelPage => true;

		// The menu asks H whether the page reads posted form fields, and calls E for its pages.
		bool SettingsPage.ReadsFormData => IsTopLevelPage;
		/// <summary>
		/// Forwards the arguments in order, so the menu's fourth and fifth arguments arrive as
		/// hasUsers and formData.
		/// </summary>
		EPage[] SettingsPage.GetPages(HttpContext ctx, UPage cur, string path, bool isRest, NameValueCollection query) => GetPages(ctx, cur, path, isRest, query);

		/// <summary>
		/// 
		/// </summary>
		/// <param name="context"></param>
		/// <param name="menu"></param>
		/// <param name="url"></param>
		/// <param name="hasUsers"></param>
		/// <param name="formData"></param>
		/// <returns></returns>
		public EPage[] GetPages(HttpContext context, UPage menu, string url, bool hasUsers, NameValueCollection formData)
		{
			string message = null;
			string response = null;

			// A post is applied only when its form names this page's URL in the requested-URI
			// field. A null form leaves reqUri null, so nothing changes and the page is just
			// rendered.
			var reqUri = formData?[Loc.Strings.BrowserUiRequestedUri];
			if (reqUri == Loc.Strings.BrowserUiSacnUrl && context.Request.HttpMethod == HttpMethod.Post)
			{
				var sacn = formData[Loc.Strings.BrowserUiSacnEnable];
				var sacnNo = formData[Loc.Strings.BrowserUiSacnNoOptimize];
				// Each option is on only when its field equals the localized on text; the
				// BrowserUiSacnNoOptimize field sets SacnUseOptimizedTiming.
				m_config.SacnEnabled = !string.IsNullOrEmpty(sacn) && sacn == Loc.Strings.BrowserUiOnValueText;
				m_config.SacnUseOptimizedTiming = !string.IsNullOrEmpty(sacnNo) && sacnNo == Loc.Strings.BrowserUiOnValueText;
				// The response is set before saving, so a failed save reports both the OK text and
				// the message.
				response = Loc.Strings.BrowserUiSacnResponseOk;
				if (!SaveSettings())
					message = Loc.Strings.BrowserUiSacnMessage;
			}

			var sacnPage = new SacnSettingsPageContent(message, response, m_config.SacnEnabled, m_config.SacnUseOptimizedTiming);
			sacnPage.Filename = Loc.Strings.BrowserUiPageFilenameFormat;
			var jsonResult = sacnPage.ProduceOutput();
			EPage[] pages = new EPage[] { new HttpPage(Title, jsonResult, HttpStatusCode.OK, null) };
			return pages;
		}

		private bool SaveSettings()
		{
			try
			{
                // Writes the whole configuration, truncating first, to the same persist file the
                // network page uses. Any failure is logged as a warning and returns false.
                using (var s = new System.IO.FileInfo(m_paths.GetPath(RootPathKind.Persist, VersionedPath.Versioned, Loc.Strings.BrowserUiNetworkSslSettingsFilename)).Open(System.IO.FileMode.Create, System.IO.FileAccess.Write, System.IO.FileShare.Read))
				{
					m_config.SaveToXml(s);
					return true;
				}
			}
			catch (Exception)
			{
				m_log.Warn(Loc.Strings.BrowserUiSacnLogMessage);
			}
			return false;
		}

		private readonly ILog m_log = LogManager.GetLogger(Loc.Strings.LogRepositoryName, Loc.Strings.HttpServerLoggerName);
		private readonly ISympholightConfigurationInternal m_config;
		private readonly IPathHelper m_paths;
	}
}
