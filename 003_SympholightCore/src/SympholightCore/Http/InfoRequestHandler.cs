/*
 * Routes every request under one key: the info page itself is built from the device's local name
 * and the platform features, and three fixed sub-paths are forwarded whole to the upload, download
 * and licenses handlers held in fields. RequiresAuthentication uses the same path table, so each
 * forwarded path gets its target handler's rule, and anything unmatched needs no authentication.
 */
using System;
using System.Net;
using Torverex.Contracts.Internal;
using SympholightCore.Http.Core;
using Torverex.Devices.Interfaces.Protocols.ENet.Management;

namespace SympholightCore.Http
{
    /// <summary>
    /// Serves the device information page and passes upload, download and license requests on to their handlers
    /// </summary>
    internal sealed class InfoRequestHandler : SympholightCore.Http.Core.IHttpRequestHandler
    {
        #region Fields
        private readonly WWW webUpload;
        private readonly UYA downloadHandler;
        /// <summary>
        /// May be null; both RequiresAuthentication and Handle check for that and then treat the
        /// licenses path as unknown.
        /// </summary>
        private readonly SympholightCore.Http.Core.IHttpRequestHandler licensesHandler;
        private readonly IENetSympholightDataProvider enetSympholightDataProvider;
        private readonly IPlatformFeatures platformFeatures;
        #endregion

        #region Constructors & Destructor

        public InfoRequestHandler(WWW webUpload, UYA downloadHandler, SympholightCore.Http.Core.IHttpRequestHandler licensesHandler, IENetSympholightDataProvider enetSympholightDataProvider, IPlatformFeatures platformfeatures)
        {
            this.webUpload = webUpload;
            this.downloadHandler = downloadHandler;
            this.licensesHandler = licensesHandler;
            this.enetSympholightDataProvider = enetSympholightDataProvider;
            this.platformFeatures = platformfeatures;
        }

        #endregion

        #region IHttpRequestHandler members

        public String Key
        {
            get { return WSW.P(140397); }
        }

        public bool RequiresAuthentication(HttpServer server, string url)
        {
            // Each delegate is asked with its own Key rather than the incoming url, so the answer
            // does not depend on the sub-path text.
            if (url == WSW.P(313464))
            {
                return webUpload.RequiresAuthentication(server, webUpload.Key);
            }

            if (url == WSW.P(313487))
            {
                return downloadHandler.RequiresAuthentication(server, downloadHandler.Key);
            }
            
            if (url == WSW.P(313500))
            {
                if (licensesHandler != null)
                    return licensesHandler.RequiresAuthentication(server, licensesHandler.Key);
                else
                    return false;
            }

            // The info page and every unmatched path are open; unmatched paths end in a 404 from
            // Handle anyway.
            return false;
        }

        public void Handle(HttpContext context)
        {
            string requestPath = context.Request.Url.AbsolutePath;

            // An empty path and the handler's own key both select the info page.
            if (requestPath == "" || requestPath == WSW.P(140397))
            {
                InfoPageTemplate infoTemplate = new InfoPageTemplate(enetSympholightDataProvider.LocalName, platformFeatures);
                context.SendAndClose(infoTemplate.TransformText(), WSW.P(175000));
            }
            else if (requestPath == WSW.P(313464))
            {
                webUpload.Handle(context);
            }
            else if (requestPath == WSW.P(313487))
            {
                downloadHandler.Handle(context);
            }
            else if (requestPath == WSW.P(313500) && licensesHandler != null)
            {
                licensesHandler.Handle(context);
            }
            else
            {
                // Also reached for the licenses path when no licenses handler was supplied.
                context.CloseWithHttpError(HttpStatusCode.NotFound, WSW.P(313511));
            }
        }
        #endregion
    }
}
