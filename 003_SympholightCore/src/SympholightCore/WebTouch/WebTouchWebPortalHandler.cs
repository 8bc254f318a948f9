using System.IO;
using System.Net;
using Torverex.Base.Utils;
using SympholightCore.Http.Core;

namespace SympholightCore.WebTouch
{
    /// <summary>
    /// Web request handler for "/portal/...".
    /// </summary>
    internal sealed class WebTouchWebPortalHandler : IHttpRequestHandler
    {
        #region construction and destruction

        /// <summary>
        /// Default construction.
        /// </summary>
        public WebTouchWebPortalHandler()
        {
            HttpServer.CheckForValidHandlerKey(this.Key);
        }

        #endregion construction and destruction

        #region IHttpRequestHandler members

        /// <summary>
        /// The Uri identifier of this request handler.
        /// </summary>
        public string Key => @"/portal";

        /// <summary>
        /// Returns true if we require authentication for the given <paramref name="url"/>.
        /// </summary>
        /// <param name="server">The web server.</param>
        /// <param name="url">The url that was accessed.</param>
        /// <returns>True, if authentication is required.</returns>
        public bool RequiresAuthentication(HttpServer server, string url)
        {
            // We do not require authentication
            return false;
        }

        /// <summary>
        /// Handles a http request.
        /// </summary>
        /// <param name="context">The http context information available for the request.</param>
        public void Handle(HttpContext context)
        {
            // Everything after "/portal". In a web page this path will be escaped. Something like:
            // "%C3%BCmlaut/%C3%A4.html" will be transformed to "ümlaut/ä.html"
            string answer = System.Uri.UnescapeDataString(context.Request.Url.AbsolutePath.Replace('/', '\\')).Remove(0, this.Key.Length);

            // if the plain request comes in: "/portal/" then serve the index.html
            if (answer == @"\")
            {
                // No portal page is embedded, so unlike the ActionPad handler, which sends its
                // index.html resource, the literal text "\index.html" is the body sent.
                context.SendAndClose(@"\index.html", MimeTypeUtility.GetMimeType(answer));
                return;
            }
            else if (answer == @"\api.json")
            {
                // A new portal generator is made per request, so requests share no generator
                // state.
                WebPortalPageGenerator webPortalPageGenerator = new WebPortalPageGenerator();
                string api = webPortalPageGenerator.GenerateJsonApi();
                context.SendAndClose(api, MimeTypeUtility.GetMimeType(answer));
                return;
            }
            // It was nothing of the above, closed with a not found error.
            context.CloseWithHttpError(HttpStatusCode.NotFound);
        }

        #endregion IHttpRequestHandler members
    }
}
