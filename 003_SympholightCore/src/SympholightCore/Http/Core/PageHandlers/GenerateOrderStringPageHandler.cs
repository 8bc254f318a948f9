/*
 * Produces an order string for the protection hardware from a posted form. It wraps the result in
 * localized text, with the buyer details HTML-encoded. The constructor resolves HASP and PIC
 * access from IoC and stores null when a lookup fails. HandleRequest uses HASP when it was
 * resolved and PIC otherwise. Year and week come from GetCurrentInformation, and the element count
 * comes from the form. A POST whose URI ends with sw-internal, or whose $action is not /ordergen,
 * just renders the form with no result.
 */
using System;
using System.Collections.Specialized;
using System.Globalization;
using System.Net;

using Torverex.Base;
using Torverex.Base.Protection;
using Torverex.Base.Protection.Pic;

namespace SympholightCore.Http.Core.PageHandlers
{
	internal sealed class GenerateOrderStringPageHandler : LanguageAwarePageHandler
	{
		private readonly IHaspExtendedAccess _extAccessData;
		private readonly IPicExtendedAccess _extAccessDataPic;

		private readonly string _title = WebResources.WebString_GetValue("TabNames.OrderStringGeneration");	//$NON-NLS-1$
		private readonly string _uri = "/ordergen"; //$NON-NLS-1$

		/// <summary>Default Ctor.</summary>
		public GenerateOrderStringPageHandler() {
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
				return true;
			}
		}

		public HttpResponse[] HandleRequest(HttpContext context, HtmlPage item, string currentUri, bool isDefaultSubPage, NameValueCollection query)
		{
			// create the order string if POST contained a POST form request with proper data
			var failure = null as string;
			var result = null as string;

			var isPost = context.Request.HttpMethod == HttpMethod.Post;
			// The suffix test ignores case, so SW-Internal matches as well.
			var isSwInternal = currentUri.EndsWith("sw-internal", true, CultureInfo.InvariantCulture); // hack for internal order string generation

			if (isPost && !isSwInternal && query["$action"] == "/ordergen")
			{
				var orderName = query["InputHTTPOrderName"];								//$NON-NLS-1$
				var orderAddress = query["InputHTTPOrderAddress"];							//$NON-NLS-1$
				var orderLocation = query["InputHTTPOrderLocation"];							//$NON-NLS-1$
				var orderProduct = query["InputHTTPOrderProduct"];							//$NON-NLS-1$
				var orderElements = query["InputUint"];										//$NON-NLS-1$

				int elements;
				// Valid counts are 1 to 9999 inclusive. For example, 0, 10000 or non-numeric text
				// sets the failure message.
				if (!Int32.TryParse(orderElements, out elements) || elements < 1 || elements > 9999)
				{
					failure = WebResources.WebString_GetValue("OrderStringGenelementCountInvalidMessage");		//$NON-NLS-1$
				}

				if (_extAccessData != null)
				{
					// A null dongle id becomes 0, which blocks generation because the next test
					// requires a non-zero id.
					var dongleId = _extAccessData.GetDongleId() ?? 0;
					int year, week;

					// Only the last two out values, used as year and week, feed the order string;
					// the first four are discarded.
					if (dongleId != 0 && _extAccessData.GetCurrentInformation(out var _, out var _, out var _, out var _, out year, out week))
					{
						// year, week and elements are cast to ushort for the call; a count within
						// 1 to 9999 fits without loss.
						result = _extAccessData.GenerateOrderString(dongleId, (ushort)year, (ushort)week, 0, (ushort) elements);
					}
				}
				else
				{
					int year, week;
					// PIC is consulted only when HASP access is null, so a failed HASP generation
					// does not fall back to PIC.
					if (_extAccessDataPic != null && _extAccessDataPic.GetCurrentInformation(out year, out week))
					{
						result = _extAccessDataPic.GenerateOrderString((ushort)year, (ushort)week, 0, (ushort)elements);
					}
				}

				// The generated string and every form field are HTML-encoded before being spliced
				// between localized fragments. The element fragment is added only for a positive
				// count.
				if (result != null)
				{
					result = WebResources.WebString_GetValue("HTMLOrderStringGenName") + WebUtility.HtmlEncode(orderName) + WebResources.WebString_GetValue("HTMLOrderStringGenemailaddress") + WebUtility.HtmlEncode(orderAddress) + WebResources.WebString_GetValue("HTMLOrderStringGenLocation") + WebUtility.HtmlEncode(orderLocation) + WebResources.WebString_GetValue("HTMLOrderStringGenPtoduct") + WebUtility.HtmlEncode(orderProduct) + WebResources.WebString_GetValue("HTMLOrderStringGenorderstring") + ((elements > 0) ? String.Format(WebResources.WebString_GetValue("HTMLOrderStringGenElements"), elements) : String.Empty) + WebResources.WebString_GetValue("HTMLOrderStringGenorderstring2") + WebUtility.HtmlEncode(result) + WebResources.WebString_GetValue("HTMLOrderStringGengetorder");		//$NON-NLS-1$
				}
				else
				{
					// Any null result, whether from a zero dongle id, a failed information read or
					// a missing service, sets this message. It replaces an earlier element-count
					// message.
					failure = WebResources.WebString_GetValue("OrderStringGenelementCountGenerationFailed");	//$NON-NLS-1$
				}
			}

			// result holds the finished markup and failure the message; both are null for a GET.
			var model = new GenerateOrderStringPageModel(result, failure, null);

			var pages = new HttpResponse[] { new HtmlPageResponse(Title, model.ToByteArray(), HttpStatusCode.OK, null) };
			return pages;
		}
		#endregion
	}
}
