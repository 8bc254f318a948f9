/*
 * Configures redundancy between two units and forwards manual give-back and reset commands. A POST
 * with $action /redundancy validates the partner address, copies the form into the configuration,
 * reapplies it to the backup manager and saves the file. A POST with submitredundancydevice runs a
 * give-back or a reboot through the synchronization target. After any change, the page model is
 * built from the live configuration and backup manager.
 */
using System;
using System.Collections.Specialized;
using System.Globalization;
using System.Linq;
using System.Net;

using log4net;

using Torverex.Contracts.Internal;
using Torverex.Contracts.Internal.Threading;

using SympholightCore.Backup;

namespace SympholightCore.Http.Core.PageHandlers
{
	// ReSharper disable once ClassNeverInstantiated.Global
	internal class RedundancyPageHandler : LanguageAwarePageHandler
	{
		private readonly ISympholightConfigurationInternal _config;
		private readonly ISynchronizationTarget _synchronizationTarget;
		private readonly IPathHelper _pathHelper;
		private readonly IBackupManager _backupService;

		private readonly string _title = WebResources.WebString_GetValue("TabNames.Redundancy");		//$NON-NLS-1$
		private readonly string _uri = "/redundancy";							//$NON-NLS-1$

		private readonly ILog _log = LogManager.GetLogger(LoggerConstants.BaseLogger, "Access");		//$NON-NLS-1$

		/// <summary>Default Ctor.</summary>
		public RedundancyPageHandler(ISympholightConfigurationInternal config, ISynchronizationTarget synchronizationTarget, IPathHelper pathHelper, IBackupManager backupService) {
			_config = config;
			_synchronizationTarget = synchronizationTarget;
			_pathHelper = pathHelper;
			_backupService = backupService;
		}

		#region ILegacyPageHandlerEntry
		/// <summary>
		/// lang specific title
		/// </summary>
		public string Title
		{
			get
			{
				return _title;
			}
		}

		/// <summary>
		/// lang specific uri
		/// </summary>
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
			string errorString = null;
			string success = null;

			if (context.Request.HttpMethod == HttpMethod.Post)
			{
				string urlGet = query?["$action"];								//$NON-NLS-1$
				if (urlGet != null && urlGet == "/redundancy")					//$NON-NLS-1$
				{
					// errorString collects validation messages by appending. If it is still empty
					// after validation, the input counts as valid and the value is turned into
					// null.
					errorString = String.Empty;

					var enabledStr = query["InputCheckEnable"];						//$NON-NLS-1$
					var isMasterStr = query["InputCheckIsMaster"];						//$NON-NLS-1$
					var remoteProjectStr = query["InputHTTPShowFile"];					//$NON-NLS-1$
					var partnerAddressString = query["InputHTTPPartnerAddress"];				//$NON-NLS-1$

					// Checkboxes are tested for presence only, so any submitted value counts as
					// checked.
					bool isBackupEnabled = (enabledStr != null);
					bool isBackupMaster = (isMasterStr != null);

					IPAddress backupPartnerAddress;
					// An empty partner address is accepted and stored as is. Only non-empty text
					// that does not parse as an IP address is rejected. The parsed address is
					// discarded; the original string is what gets saved.
					if (!String.IsNullOrEmpty(partnerAddressString) && !IPAddress.TryParse(partnerAddressString, out backupPartnerAddress))
					{
						errorString += WebResources.WebString_GetValue("RedundancyPartnerAddressInvalid");	//$NON-NLS-1$
					}

					errorString = String.Empty.Equals(errorString) ? null : errorString;

					if (errorString == null)
					{
						_config.IsBackupEnabled = isBackupEnabled;
						_config.IsBackupMaster = isBackupMaster;
						_config.BackupPartnerAddress = partnerAddressString;
						_config.BackupProjectFilePath = remoteProjectStr;

						// The settings are applied while the manager is disabled, and Enabled is
						// set last from the configuration, so enabling it sees the new master,
						// partner and file values.
						_backupService.Enabled = false;
						_backupService.IsMaster = _config.IsBackupMaster;
						_backupService.PartnerAddress = _config.GetBackupPartnerAddress();
						_backupService.ShowFile = _config.BackupProjectFilePath;
						_backupService.Enabled = _config.IsBackupEnabled;

						// The manager changes above stay in effect even if saving the file fails.
						if (TrySaveConfig())
						{
							success = WebResources.WebString_GetValue("SuccessMessages.SettingsSaved"); //$NON-NLS-1$
						}
						else
						{
							errorString = WebResources.WebString_GetValue("FailureMessages.CouldNotSaveConfig");	//$NON-NLS-1$
						}

						// This is logged after every accepted change, whether or not the save
						// succeeded.
						_log.Info(String.Format(CultureInfo.InvariantCulture, "Redundancy settings changed remotely from {0}.", context.Request.RemoteEndPoint.Address));  //$NON-NLS-1$
					}
				}
				else if (urlGet != null && urlGet == "submitredundancydevice")					//$NON-NLS-1$
				{
					// Only the presence of each key matters. Give-back is checked first, so a form
					// carrying both keys gives control back and does not reboot.
					if (query.AllKeys.Contains("redundancyGiveback"))					//$NON-NLS-1$
					{
						// give control back
						_synchronizationTarget.ExecuteSynchronized(GiveBackCommand);
					}
					else if (query.AllKeys.Contains("redundancyReset"))					//$NON-NLS-1$
					{
						// reset/reboot device
						_synchronizationTarget.ExecuteSynchronized(RebootCommand);
					}
				}
			}

			var model = new RedundancyPageDataModel(_config, _backupService) { FailureMessage = errorString, SuccessMessage = success };
			model.RenderFragment(WebResources.WebView_RedundancyOptions);

			var pages = new HttpResponse[] { new HtmlPageResponse(Title, model.ToByteArray(), HttpStatusCode.OK, null) };
			return pages;
		}
		#endregion

		/// <summary>
		/// A null return from SaveToFile counts as success; any other text is logged as a warning
		/// and reported as failure.
		/// </summary>
		private bool TrySaveConfig()
		{
			string errorStr = _config.SaveToFile(_pathHelper);

			if (errorStr != null)
			{
				_log.Warn(errorStr);
			}

			return errorStr == null;
		}

		/// <summary>
		/// Invoked through ExecuteSynchronized on the synchronization target rather than called
		/// directly from the request handler.
		/// </summary>
		private void GiveBackCommand()
		{
			_backupService.GiveControlBack();
		}

		private void RebootCommand()
		{
			_backupService.Reset();
		}
	}
}
