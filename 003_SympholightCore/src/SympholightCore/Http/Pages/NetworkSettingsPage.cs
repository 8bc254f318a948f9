/*
 * Shows and saves the REST and SSL network settings. GetPages applies a posted multipart form only
 * when the path ends with the network suffix. It optionally stores an uploaded certificate under
 * the settings root, then writes the whole configuration to the persist directory. Every request,
 * GET or POST, ends by rendering the current configuration values as JSON.
 */
using System;
using System.Collections.Specialized;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using Torverex.Contracts.Internal;
using HttpMultipartParser;
using log4net;
using SympholightCore.Http.Core;

namespace SympholightCore.Http.Pages
{
	/// <summary>
	/// Displays network settings
	/// </summary>
	internal sealed class NetworkSettingsPage : SettingsPage
	{
		private readonly SympholightHardwareBase m_dev;
		private readonly ISympholightConfigurationInternal m_config;
		private readonly IPathHelper m_paths;
		private readonly ILog m_log = LogManager.GetLogger(Loc.Strings.LogRepositoryName, Loc.Strings.HttpServerLoggerName);

		/// <summary>
		/// Constructor
		/// </summary>
		public NetworkSettingsPage(SympholightHardwareBase dev, ISympholightConfigurationInternal config, IPathHelper paths)
		{
			m_dev = dev;
			m_config = config;
			m_paths = paths;
			Title = Loc.Strings.BrowserUiNetworkText;
			Uri = Loc.Strings.BrowserUiNetworkUrl;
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

		/// <summary>
		/// 
		/// </summary>
		/// <param name="ctx"></param>
		/// <param name="cur"></param>
		/// <param name="path"></param>
		/// <param name="isRest"></param>
		/// <param name="query"></param>
		/// <returns></returns>
		public EPage[] GetPages(HttpContext ctx, UPage cur, String path, bool isRest, NameValueCollection query)
		{
			String message = null;
			String response = null;

			// The suffix match ignores case.
			bool isNetworkPath = path.EndsWith(Loc.Strings.BrowserUiNetworkPathSuffix, true, CultureInfo.InvariantCulture);
			var devType = m_dev.VersionInfo.ProductId;
			// Two product IDs mark the page as not configurable; the flag only goes into the
			// rendered content.
			bool isConfigurable = devType != FirmwareComponent.TransportSA2 && devType != FirmwareComponent.TabletProgrammer2;

			if (ctx.Request.HttpMethod == HttpMethod.Post && isNetworkPath)
			{				
				var parser = new MultipartFormDataParser(ctx.Request.InputStream);
			    string restHTTP = parser.GetParameterValue(Loc.Strings.BrowserUiNetworkRestHttpKey);
			    // A switch is on only when its field equals the localized on text; an absent
			    // field, which is what an unchecked box sends, turns it off.
			    m_config.EnableRestHttp = !string.IsNullOrEmpty(restHTTP) && restHTTP == Loc.Strings.BrowserUiOnValueText;
			    string restHTTPS = parser.GetParameterValue(Loc.Strings.BrowserUiNetworkRestHttpsKey);
			    m_config.EnableRestHttps = !string.IsNullOrEmpty(restHTTPS) && restHTTPS == Loc.Strings.BrowserUiOnValueText;

			    string useOwnSSLCertificate = parser.GetParameterValue(Loc.Strings.BrowserUiNetworkSSLUseOwnKey);
			    m_config.UseOwnSslCertificate = !string.IsNullOrEmpty(useOwnSSLCertificate) && useOwnSSLCertificate == Loc.Strings.BrowserUiOnValueText;
			    string sslPass = parser.GetParameterValue(Loc.Strings.BrowserUiNetworkSslPassKey);
				// The password from the form is stored as given on every post, even when no new
				// certificate is uploaded.
				m_config.SetSslCertificatePassword(sslPass);
				// Only the first uploaded file is used, and an empty one keeps the current
				// certificate setting.
				FilePart sslCert = parser.Files.FirstOrDefault();
				// check if user selected a cert using browse button
				if (sslCert != null && sslCert.Data.Length != 0)
				{
					try
					{
						string sslCertFile = Path.Combine(m_paths.SettingsRootDirectory, Loc.Strings.BrowserUiNetworkSslCertificateFileName);
						// File.Create overwrites any earlier certificate of that name, and the
						// configuration points at the file only after the copy has finished.
						using (var sslCertS = File.Create(sslCertFile))
							sslCert.Data.CopyTo(sslCertS);

						m_config.SslCertificateFilename = sslCertFile;
					}
					catch (IOException ies)
					{
						// A write failure fills message, which skips the save below and leaves
						// response null.
						message = Loc.Strings.BrowserUiNetworkCertificateErrorMessage01 + m_paths.SettingsRootDirectory + Loc.Strings.BrowserUiNetworkCertificateErrorSettings;
						m_log.Error(message, ies);
					}
					catch (UnauthorizedAccessException uae)
					{
						message = Loc.Strings.BrowserUiNetworkCertificateErrorMessage02 + m_paths.SettingsRootDirectory + Loc.Strings.BrowserUiNetworkCertificateErrorSettings;
						m_log.Error(message, uae);
					}
				}
				if (String.IsNullOrEmpty(message))
				{
					response = Loc.Strings.BrowserUiNetworkResponseOk;
					// response is set before saving, so a failed save shows both the OK text and
					// the save message.
					if (!SaveSettings())
						// save settings to engines root persist dir
						message = Loc.Strings.BrowserUiNetworkSaveSettingsMessage;
				}
			}

			var networkPage = new NetworkSettingsPageContent(m_config.EnableRestHttp, m_config.EnableRestHttps, isConfigurable, m_config.UseOwnSslCertificate, m_config.SslCertificateFilename, m_config.SslCertificatePassword, message, response);
			networkPage.Filename = Loc.Strings.BrowserUiPageFilenameFormat;
			string jsonResult = networkPage.ProduceOutput();

			EPage[] pages = new EPage[] { new HttpPage(Title, jsonResult, HttpStatusCode.OK, null) };
			return pages;
		}

		bool SaveSettings()
		{
			try
			{
                // FileMode.Create truncates the file before the whole configuration is written;
                // the sACN page saves to this same file.
                using (var s = new FileInfo(m_paths.GetPath(RootPathKind.Persist, VersionedPath.Versioned, Loc.Strings.BrowserUiNetworkSslSettingsFilename)).Open(FileMode.Create, FileAccess.Write, FileShare.Read))
				{
					m_config.SaveToXml(s);
					return true;
				}
			}
			catch (Exception)
			{
				// Any failure, including in the path lookup or serialization, is logged as a
				// warning and reported as false.
				m_log.Warn(Loc.Strings.BrowserUiNetworkLogMessage);
			}
			return false;
		}
	}
}
