/*
 * Accepts an uploaded credits file and applies it to HASP or PIC protection, chosen by the file
 * extension. The constructor resolves both protection services from IoC and keeps null for any
 * lookup that fails. HandleRequest acts only on a POST to a URI that ends in sw-internal but not
 * in the post disambiguation suffix. It reads the upload into memory, rewinds it, and passes it to
 * the matching SetCreditsFromUpgradeFile. The outcome becomes a success or failure message for the
 * page.
 */
using System;
using System.Collections.Specialized;
using System.Globalization;
using System.IO;
using System.Net;

using Torverex.Base;
using Torverex.Base.Protection;
using Torverex.Base.Protection.Pic;

namespace SympholightCore.Http.Core.PageHandlers
{
	internal sealed class LicensePageHandler : LanguageAwarePageHandler
	{
		private readonly IHaspExtendedAccess _extAccessData;
		private readonly IPicExtendedAccess _extAccessDataPic;

		private readonly string _title = WebResources.WebString_GetValue("TabNames.Licensing");	//$NON-NLS-1$
		private readonly string _uri = "/license";	//$NON-NLS-1$

		/// <summary>Default Ctor.</summary>
		public LicensePageHandler() {
			try
			{
				_extAccessData = IoC.Get<IHaspExtendedAccess>();
			}
			catch (Exception)
			{
				_extAccessData = null;
			}

			try
			{
				_extAccessDataPic = IoC.Get<IPicExtendedAccess>();
			}
			catch (Exception)
			{
				_extAccessDataPic = null;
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
				// must handle the request as we are a POST handler.
				return true;
			}
		}

		public HttpResponse[] HandleRequest(HttpContext context, HtmlPage item, string currentUri, bool isDefaultSubPage, NameValueCollection query)
		{
			var failure = null as string;
			var success = null as string;

			var isSwInternal = currentUri.EndsWith("sw-internal", true, CultureInfo.InvariantCulture);
			var doingPost = currentUri.EndsWith(PageHandlerHelpers.PostMethodDisambiguation, true, CultureInfo.InvariantCulture);

			if (context.Request.HttpMethod == HttpMethod.Post & isSwInternal && !doingPost)
			{
				try
				{
					using (var ms = new MemoryStream())
					{
						// The upload is read with a limit of 131072 bytes (128 KiB); a false
						// return from GetRequestContent sets the failure text.
						if (!context.GetRequestContent(ms, 131072L, out var fileName))
						{
							failure = WebResources.WebString_GetValue("CreditsUpdateCreditsFailureMessage");
						}
						else
						{
							// Writing the upload leaves the position at the end, so without this
							// rewind the protection service would read no data.
							ms.Position = 0;

							// .upd goes to HASP and .pic to PIC, ignoring case. A matching
							// extension whose service is null falls through to the incorrect-file
							// message.
							if (fileName.EndsWith(".upd", StringComparison.OrdinalIgnoreCase) && _extAccessData != null)
							{
								// On a false return no success is set, and the failure text
								// written by the service is shown.
								if (_extAccessData.SetCreditsFromUpgradeFile(ms, out failure))
								{
									success = WebResources.WebString_GetValue("PCCardStorageFileReceived");
								}
							}
							else if (fileName.EndsWith(".pic", StringComparison.OrdinalIgnoreCase) && _extAccessDataPic != null)
							{
								if (_extAccessDataPic.SetCreditsFromUpgradeFile(ms, out failure))
								{
									success = WebResources.WebString_GetValue("PCCardStorageFileReceived");
								}
							}
							else
							{
								failure = WebResources.WebString_GetValue("CreditsFileIncorrect");
							}
						}
					}
				}
				catch (Exception ex)
				{
					// Any exception during the upload or credit update becomes a page message with
					// the exception text appended; the response is still OK.
					failure = WebResources.WebString_GetValue("CreditsFileProcessingFailed") + ex.Message;
				}
			}

			var model = new PageModel(failure, success);

			var pages = new HttpResponse[] { new HtmlPageResponse(Title, model.ToByteArray(), HttpStatusCode.OK, null) };
			return pages;
		}
		#endregion
	}
}
