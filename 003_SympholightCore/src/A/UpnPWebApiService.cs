/*
 * Serves as the HTTP request handler for the SOAP value interface. It deserializes each request
 * body into a SoapEnvelope, passes it with the action header to SoapValueRequestHandler, and
 * provides the Send methods that the dispatcher uses for replies and faults. The router is built
 * in the constructor with this instance and the content, so every reply flows back through Send.
 * Authentication is never required for any URL.
 */
using log4net;
using SympholightCore.Http.Core;
using SympholightCore.Http.Soap;
using System;
using System.IO;
using System.Xml;
using System.Xml.Serialization;

namespace A
{
    class UpnPWebApiService : SympholightCore.Http.Core.IHttpRequestHandler
    {
        private readonly ILog log;
        private readonly SympholightCore.A_.B_.SoapValueRequestHandler requestRouter;

        /// <summary>
        /// Initializes a new instance of the <see cref="UpnPWebApiService" /> class.
        /// </summary>
        /// <param name="content">The content.</param>
        public UpnPWebApiService(Torverex.Content.Model.RuntimeContent content)
        {
            log = log4net.LogManager.GetLogger(EHC.H(1108), EHC.H(175573));
            // Passing this instance lets the router reply through Send; the content is handed on
            // unchanged.
            requestRouter = new SympholightCore.A_.B_.SoapValueRequestHandler(this, content);
        }

        /// <summary>
        /// Gets the key.
        /// </summary>
        public string Key{ get { return EHC.H(174746); } }

        /// <summary>
        /// Determines whether [requires authentication] [the specified server].
        /// </summary>
        /// <param name="server">The server.</param>
        /// <param name="url">The URL.</param>
        /// <returns>Always false.</returns>
        public bool RequiresAuthentication(HttpServer server, string url)
        {
            return false;
        }

        /// <summary>
        /// Handles the specified HTTP context.
        /// </summary>
        /// <param name="context">The context.</param>
        public void Handle(HttpContext context)
        {
            // The action header is read before the body is parsed. If parsing fails, it is
            // discarded and null is passed on instead.
            string action = context.Request.Headers[EHC.H(174775)];
            // Serialize the SOAP envelope.
            SoapEnvelope env;
            try
            {
                XmlSerializer ser = new XmlSerializer(typeof(SoapEnvelope));

                // Suppress invalid XML characters.
                XmlReaderSettings settings = new XmlReaderSettings
                {
                    CheckCharacters = false
                };

                // With CheckCharacters off, the reader accepts characters outside the XML
                // character range instead of throwing.
                using (XmlReader reader = XmlReader.Create(context.Request.InputStream, settings))
                {
                    env = (SoapEnvelope)ser.Deserialize(reader);
                }
            }
            catch (Exception e)
            {
                // Any exception during deserialization is logged and turns into a null action and
                // envelope. The router is still called with them.
                action = null;
                env = null;
                log.Error(EHC.H(174796), e);
            }

            requestRouter.HandleRequest(context, action, env);
        }

        /// <summary>
        /// Sends the specified SOAP response to the client.
        /// </summary>
        /// <param name="context">The HTTP context.</param>
        /// <param name="response">The response to send.</param>
        public void Send(HttpContext context, SoapEnvelope response)
        {
            using (StringWriter sw = new StringWriter())
            {
                try
                {
                    XmlSerializer ser = new XmlSerializer(typeof(SoapEnvelope));
                    // response.Xmlns supplies the namespace prefixes used when serializing.
                    ser.Serialize(sw, response, response.Xmlns);

                    string output = sw.ToString();
                    // The serialized text is patched with plain string replacements in this order.
                    // A search string that does not occur in the output leaves the text unchanged.
                    output = output.Replace(EHC.H(174885), EHC.H(174988)); // replace the Envelope Node
                    output = output.Replace(EHC.H(175212), string.Empty); // remove the Dataformate Declaration
                    output = output.Replace(EHC.H(175231), EHC.H(175310));
                    context.SendAndClose(output, EHC.H(175387));
                }
                catch (Exception ex)
                {
                    // A serialization or send error is only logged, and this method then sends
                    // nothing to the client.
                    log.Error(EHC.H(175434), ex);
                }
            }
        }

        /// <summary>
        /// Sends the specified SOAP fault message to the client.
        /// </summary>
        /// <param name="context">The HTTP context.</param>
        /// <param name="errorCode">The UPnP error code.</param>
        /// <param name="errorDescription">The UPnP error description.</param>
        public void Send(HttpContext context, int errorCode, string errorDescription)
        {
            SoapEnvelope env = new SoapEnvelope
            {
                Header = null,
                Body = new SoapBody
                {
                    Fault = new SoapFault
                    {
                        FaultCode = EHC.H(175537),
                        FaultString = EHC.H(175554),
                        Details = new SoapFaultDetails
                        {
                            Content = new UpnPError
                            {
                                ErrorCode = errorCode,
                                ErrorDescription = errorDescription
                            }
                        }
                    }
                }
            };

            // The HTTP status is set to 500 before sending, so every fault carries that status.
            // The caller's code, such as 402 or 600 from the dispatcher, travels inside the
            // UpnPError detail.
            context.Response.StatusCode = 500;
            Send(context, env);
        }
    }
}
