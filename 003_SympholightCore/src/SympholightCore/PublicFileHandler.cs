using System;
using System.IO;
using System.Net;
using SympholightCore.Http.Core;

namespace SympholightCore
{
	sealed class PublicFileHandler : IHttpRequestHandler
	{
		#region public members

        /// <summary>
        /// Serves only the public index under "/fn/".
        /// </summary>
        public PublicFileHandler()
		{
 			// verify the Key does not contain a '/'
			HttpServer.CheckForValidHandlerKey(Key);
		}

		public string Key
		{
			get
			{
				return "/fn/";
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
			// I'm using "/" as path separator not to confuse ppl, but server passes Path.DirectorySeparatorChar
			// so we have to be compatible.
            string path = Uri.UnescapeDataString(context.Request.Url.AbsolutePath.Replace('/', Path.DirectorySeparatorChar)).Remove(0, Key.Length);

			// Root answers with the plain text "index.html", naming the page to request.
			if (path == "")
			{
				context.SendAndClose("index.html", "text/plain");
			}
			else if (path == "index.html")
			{
			    IndexPage indexPage = new IndexPage();
			    string data = indexPage.TransformText();
			    context.SendAndClose(data, "text/html");
			}
			else
			{
				context.CloseWithHttpError(HttpStatusCode.NotFound);
				return;
			}
		}

        #endregion
	}
}
