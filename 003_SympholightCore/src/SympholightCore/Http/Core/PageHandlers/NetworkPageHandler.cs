/*
 * Shows and saves the three Art-Net switches of the system configuration. A POST whose $action is
 * /network sets each flag from its checkbox. It then writes the whole configuration to
 * Config/system.cfgx through TrySaveConfig. The page is built afterwards from the current
 * configuration values, so it shows the in-memory change even when saving failed.
 */
using System;
using System.Collections.Specialized;
using System.Net;

using log4net;

using Torverex.Contracts.Internal;

namespace SympholightCore.Http.Core.PageHandlers
{
	// ReSharper disable once ClassNeverInstantiated.Global
	internal class NetworkPageHandler : LanguageAwarePageHandler
	{
		private readonly ISympholightConfigurationInternal _config;
		private readonly IPathHelper _pathHelper;

		private readonly string _title = WebResources.WebString_GetValue("TabNames.NetworkSettings");		//$NON-NLS-1$
		private readonly string _uri = "/network";					//$NON-NLS-1$

		private readonly ILog _log = LogManager.GetLogger(LoggerConstants.BaseLogger, "Access");			//$NON-NLS-1$

		/// <summary>Default Ctor.</summary>
		public NetworkPageHandler(ISympholightConfigurationInternal config, IPathHelper pathHelper) {
			_config = config;
			_pathHelper = pathHelper;
		}

		#region ILegacyPageHandlerEntry

		public string Title
		{
			get
			{
				return _title;
			}
		}

		public string Uri
		{
			get
			{
				return _uri;
			}
		}
		#endregion

		#region IPageHandler

		public bool CanHandleRequest
		{
			get
			{
				return true;
			}
		}

		public HttpResponse[] HandleRequest(HttpContext context, HtmlPage item, string currentUri, bool isDefaultSubPage, NameValueCollection query)
		{
			// wenn Daten per Form-Submit übertragen werden, werden diese hier verarbeitet
			string failure = null;
			string success = null;

			if (query?["$action"] == "/network" && context.Request.HttpMethod == HttpMethod.Post)		//$NON-NLS-1$ //$NON-NLS-2$
			{
				string artnetEnabled = query["InputCheckArtnet"];						//$NON-NLS-1$
				string artNetSync = query["InputCheckArtnetSync"];						//$NON-NLS-1$
				string artNetUseOptimizedTiming = query["InputCheckArtnetUseOptimizedTiming"];			//$NON-NLS-1$

				// Browsers send a checked box as "on" and omit unchecked ones, so a missing field
				// turns the flag off.
				_config.ArtNetEnabled = !String.IsNullOrEmpty(artnetEnabled) && artnetEnabled == "on";		//$NON-NLS-1$
				_config.ArtNetSync = !String.IsNullOrEmpty(artNetSync) && artNetSync == "on";			//$NON-NLS-1$
				_config.ArtNetUseOptimizedTiming = !String.IsNullOrEmpty(artNetUseOptimizedTiming) && artNetUseOptimizedTiming == "on"; //$NON-NLS-1$

				// success is set before the save, so a failed save shows both the saved message
				// and the failure message.
				success = WebResources.WebString_GetValue("SuccessMessages.SettingsSaved");			//$NON-NLS-1$

				if (!TrySaveConfig())
				{
					failure = WebResources.WebString_GetValue("FailureMessages.CouldNotSaveConfig");	//$NON-NLS-1$
				}
			}

			// ansonsten zeigt die Seite nur den Ist-Stand an
			var model = new NetworkPageDataModel(failure, success, _config.ArtNetEnabled, _config.ArtNetSync, _config.ArtNetUseOptimizedTiming);

			model.RenderFragment(WebResources.WebView_NetworkOptions);

			var pages = new HttpResponse[] { new HtmlPageResponse(Title, model.ToByteArray(), HttpStatusCode.OK, null) };
			return pages;
		}
		#endregion

		/// <summary>
		/// Opens the file with FileMode.Create, which creates it or overwrites it from the start,
		/// and shares it for reading while writing. Any exception, such as a missing directory or
		/// denied access, is logged as a warning and reported as false.
		/// </summary>
		private bool TrySaveConfig()
		{
			try
			{
				using (var stream = new System.IO.FileInfo(_pathHelper.GetPath(RootPathKind.Application, VersionedPath.Assemblies | VersionedPath.Web, "Config/system.cfgx")).Open(System.IO.FileMode.Create, System.IO.FileAccess.Write, System.IO.FileShare.Read))
				{
					_config.SaveToXml(stream);
				}

				return true;
			}
			catch (Exception)
			{
				_log.Warn("Saving Settings failed. Could not overwrite config file.");			//$NON-NLS-1$
				return false;
			}
		}
	}
}
