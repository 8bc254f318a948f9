/*
 * Builds the credits page from the licensing state. The DirectX capability reported by the
 * injected IDirectXCapsUi picks the mode text. A HASP or PIC protection service looked up from IoC
 * supplies the status, hardware id and credit count. The constructor resolves both services once
 * and stores null when a lookup throws. HandleRequest therefore uses HASP when present, falls back
 * to PIC, and otherwise keeps the unknown defaults. The rendered model is returned as a single OK
 * response with no follow-up action.
 */
using System;
using System.Collections.Specialized;
using System.Net;

using Torverex.Base;
using Torverex.Base.Protection;
using Torverex.Base.Protection.Pic;
using Torverex.License.Contracts.Internal;

using Torverex.Devices;

namespace SympholightCore.Http.Core.PageHandlers
{
	internal sealed class CreditsManagementPageHandler : LanguageAwarePageHandler
	{
		private readonly IDirectXCapsUi _directXCapsUi;
		private readonly IHaspExtendedAccess _haspCaps;
		private readonly IPicExtendedAccess _picCaps;

		private readonly string _title = WebResources.WebString_GetValue("TabNames.Credits");			//$NON-NLS-1$
		private readonly string _uri = "/credits";		//$NON-NLS-1$

		/// <summary>Default Ctor.</summary>
		public CreditsManagementPageHandler(IDirectXCapsUi directXCapsUi) {
			_directXCapsUi = directXCapsUi;

			// A failed resolution is swallowed so the page can still render; a null field later
			// selects the other protection path or leaves the unknown defaults.
			try
			{
				_haspCaps = IoC.Get<IHaspExtendedAccess>();
			}
			catch (Exception)
			{
				_haspCaps = null;
			}

			try
			{
				_picCaps = IoC.Get<IPicExtendedAccess>();
			}
			catch (Exception)
			{
				_picCaps = null;
			}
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
				return false;
			}
		}

		public HttpResponse[] HandleRequest(HttpContext context, HtmlPage item, string currentUri, bool isDefaultSubPage, NameValueCollection query)
		{
			var mode = WebResources.WebView_Unknown;
			var status = WebResources.WebView_Unknown;
			var hardwareId = WebResources.WebView_Unknown;
			var credits = 0;

			// GeneralAccess, and any value not listed, leaves mode at WebView_Unknown.
			switch (_directXCapsUi.AvailableCaps)
			{
				case DirectXCapabilities.DongleNotFound:
					mode = WebResources.WebString_GetValue("CreditsDongleNotFound");		//$NON-NLS-1$
					break;
				case DirectXCapabilities.FullAccess:
					mode = WebResources.WebString_GetValue("CreditsFullAccess");			//$NON-NLS-1$
					break;
				case DirectXCapabilities.StorageMode:
					mode = WebResources.WebString_GetValue("CreditsStorageMode");			//$NON-NLS-1$
					break;
				case DirectXCapabilities.SupportMode:
					mode = WebResources.WebString_GetValue("CreditsSupportMode");			//$NON-NLS-1$
					break;
				case DirectXCapabilities.Expired:
					mode = WebResources.WebString_GetValue("CreditsExpired");			//$NON-NLS-1$
					break;
				case DirectXCapabilities.GeneralAccess:
					break;
			}

			uint dongleId;
			bool noCredits, expired;
			int daysRemaining, hoursRemaining, minutesRemaining;

			// Status order matters: expired wins over no credits. A zero dongle id, including a
			// null id turned into 0 by the coalescing, is reported as trial only when the unit is
			// neither expired nor out of credits.
			if (_haspCaps != null)
			{
				dongleId = _haspCaps.GetDongleId() ?? 0;

				if (_haspCaps.GetCurrentInformation(out noCredits, out expired, out daysRemaining, out hoursRemaining, out minutesRemaining, out credits))
				{
					if (expired)
					{
						status = WebResources.WebString_GetValue("CreditsStatusExpired");		//$NON-NLS-1$
					}
					else if (noCredits)
					{
						status = WebResources.WebString_GetValue("CreditsStatusNoCredits");		//$NON-NLS-1$
					}
					else if (dongleId == 0)
					{
						status = WebResources.WebString_GetValue("CreditsStatusTrial");			//$NON-NLS-1$
					}
					else
					{
						status = WebResources.WebString_GetValue("CreditsStatusLicensed");		//$NON-NLS-1$
					}

	                credits += 2;
				}
				else
				{
					// When GetCurrentInformation returns false, whatever it wrote to credits is
					// discarded and reset to 0.
					status = WebResources.WebString_GetValue("CreditsStatusDongleNotFound");		//$NON-NLS-1$
					credits = 0;
				}

				// The dongle id is shown even when reading the information failed, for example 0
				// when GetDongleId returned null.
				hardwareId = String.Format("{0}", dongleId);		//$NON-NLS-1$
			}
			else if (_picCaps != null)
			{
				// The PIC path always reports licensed; the first out value of
				// GetCurrentInformation is ignored and its return value is not checked.
				status = WebResources.WebString_GetValue("CreditsStatusLicensed");		    //$NON-NLS-1$
				hardwareId = _picCaps.GetHardwareId();
				_picCaps.GetCurrentInformation(out var _, out credits);
			}

			var pageModel = new CreditsManagementPageModel(mode, status, hardwareId, credits, null);

			pageModel.RenderFragment(WebResources.WebView_CreditsManagement);

			var pages = new HttpResponse[] { new HtmlPageResponse(Title, pageModel.ToByteArray(), HttpStatusCode.OK, null) };
			return pages;
		}
		#endregion
	}
}
