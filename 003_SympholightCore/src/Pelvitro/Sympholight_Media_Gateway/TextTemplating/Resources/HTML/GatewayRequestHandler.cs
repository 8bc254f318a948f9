namespace Pelvitro.Sympholight_Media_Gateway.TextTemplating.Resources.HTML;

using System;

using SympholightCore.Http.Core;
using Torverex.Base.Utils;



/// <summary>
/// A server request handler for the web UI gateway.
/// </summary>
internal sealed class GatewayRequestHandler : IHttpRequestHandler
{
    /// <summary>
    /// Constructs the gateway handler.
    /// </summary>
    public GatewayRequestHandler()
    {
        // Rejects an invalid key when the handler is constructed rather than when a request
        // arrives.
        HttpServer.CheckForValidHandlerKey(Key);
    }

    /// <summary>
    /// Gets the URL key for this simple handler.
    /// </summary>
    public string Key { get { return "/sympholight/webui"; } }

    /// <summary>
    /// Determines whether a URL requires user authentication.
    /// </summary>
    public bool RequiresAuthentication(HttpServer server, string url)
    {
        // never requires authentication
        return false;
    }

    /// <summary>
    /// Handle the request.
    /// </summary>
    public void Handle(HttpContext context)
    {
        // The server routes only URLs under this key here, so removing Key.Length characters
        // leaves a path such as \data or \.
        // The paths below are written with '\'; under Mono that is no directory separator.
        var url = System.Uri.UnescapeDataString(context.Request.Url.AbsolutePath.Replace('/', '\\')).Remove(0, Key.Length);

        // The bare key path redirects the browser to the web UI start page.
        if (url == @"\")
        {
            context.SendAndClose(@"<meta http-equiv=""refresh"" content=""0; url=/sympholight/webui/index.html"" />", MimeTypeUtility.MimeTextHtml);
        }
        else if (url == @"\data")
        {
            var dataResponse = new GatewayTemplate();
            // The gateway description is a fixed template, so every request returns the same JSON.
            context.SendAndClose(dataResponse.TransformText(), MimeTypeUtility.MimeApplicationJson);
        }
        else
        {
            // emit 404
            context.CloseWithHttpError(System.Net.HttpStatusCode.NotFound, null);
        }
    }
}
