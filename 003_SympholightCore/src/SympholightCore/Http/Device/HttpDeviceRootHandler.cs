/*
 * Routes device requests by exact path. The root and "/devices" render an HTML index page with the
 * device's local name and platform features. "/set" and "/media" go to the show and media
 * handlers, and "/data" goes to an optional next handler.
 */
using System.Net;
using Torverex.Devices.Interfaces.Protocols.ENet.Management;
using SympholightCore.Http.Core;
using Torverex.Contracts.Internal;

namespace SympholightCore.Http.Device
{
  internal sealed class HttpDeviceRootHandler : IHttpRequestHandler
  {
    private readonly HttpDeviceDefaultHandler _show;
    private readonly HttpDeviceHofHandler _media;
    private readonly IHttpRequestHandler _next;
    private readonly IENetSympholightDataProvider _generalHttpProps;
    private readonly IPlatformFeatures _platformFeatures;
    private static string _thirdPartyLicensesRes;

    public HttpDeviceRootHandler(HttpDeviceDefaultHandler show,
      HttpDeviceHofHandler media,
      IHttpRequestHandler next,
      IENetSympholightDataProvider generalHttpProps,
      IPlatformFeatures deviceInfo)
    {
      _show = show;
      _media = media;
      _next = next;
      _generalHttpProps = generalHttpProps;
      _platformFeatures = deviceInfo;
    }

    public string Key { get; } = "/devices";

    public bool RequiresAuthentication(HttpServer server, string url)
    {
      // The raw url is matched, and each sub-handler is asked with its own Key. Any other url, and
      // "/data" without a next handler, needs no authentication.
      switch (url)
      {
        case "/set":
          return _show.RequiresAuthentication(server, _show.Key);
        case "/media":
          return _media.RequiresAuthentication(server, _media.Key);
        case "/data":
          if (_next != null)
          {
            return _next.RequiresAuthentication(server, _next.Key);
          }
          return false;
      }
      return false;
    }

    public void Handle(HttpContext context)
    {
      switch (context.Request.Url.AbsolutePath)
      {
        case "/":
        case "/devices":
          HttpIndexPage httpIndexPage = new HttpIndexPage(_generalHttpProps.LocalName, _platformFeatures);
          context.SendAndClose(httpIndexPage.TransformText(), "text/html");
          break;
        case "/set":
          _show.Handle(context);
          return;
        case "/media":
          _media.Handle(context);
          return;
        case "/data":
          // With no next handler, "/data" falls through to the same 404 reply as unknown paths.
          if (_next != null)
          {
            _next.Handle(context);
            return;
          }
          context.CloseWithHttpError(HttpStatusCode.NotFound, "The device has no  generic Handler");
          break;
        default:
          context.CloseWithHttpError(HttpStatusCode.NotFound, "The device has no  generic Handler");
          break;
      }
    }
  }
}
