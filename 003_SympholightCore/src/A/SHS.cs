/*
 * Receives HTTP requests, deserializes the body into a SoapEnvelope and passes it, with one
 * request header, to a KHS dispatcher built from this handler and the runtime content. The first D
 * overload serializes an envelope with its namespaces, applies three text replacements to the XML
 * and sends it. The second D overload wraps an error code and description in a SOAP fault sent
 * with HTTP status 500. Authentication is never required.
 */
using System;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using log4net;
using log4net.Config;
using SympholightCore.Http.Core;
using SympholightCore.Http.Soap;
using Torverex.Content.Model;

namespace A
{
    internal class SHS : IHttpRequestHandler
    {
        private readonly ILog log;

        private readonly KHS dispatcher;

        /// <summary>
        /// One serializer per thread, created on first use in Handle or D, because a ThreadStatic
        /// field starts as null on every thread.
        /// </summary>
        [ThreadStatic]
        private static XmlSerializer serializer;

        public string Key
        {
            get
            {
                return OPS.K(326850);
            }
        }

        public SHS(RuntimeContent content)
        {
            log = log4net.LogManager.GetLogger(OPS.K(5983), OPS.K(327677));
            dispatcher = new KHS(this, content);
        }

        public bool RequiresAuthentication(HttpServer server, string url)
        {
            return false;
        }

        public void Handle(HttpContext context)
        {
            string text = context.Request.Headers[OPS.K(326879)];
            SoapEnvelope envelope;
            try
            {
                if (serializer == null)
                {
                    serializer = new XmlSerializer(typeof(SoapEnvelope));
                }

                Stream inputStream = context.Request.InputStream;
                XmlReaderSettings xmlReaderSettings = new XmlReaderSettings();
                // Character checking is off, so characters that XML forbids do not stop the read.
                xmlReaderSettings.CheckCharacters = false;
                using (XmlReader reader = XmlReader.Create(inputStream, xmlReaderSettings))
                {
                    envelope = (SoapEnvelope)serializer.Deserialize(reader);
                }
            }
            catch (Exception value)
            {
                // On any read or parse failure the error is logged, and both the header and the
                // envelope are passed on as null so the dispatcher still runs.
                text = null;
                envelope = null;
                log.Error(OPS.K(326900), value);
            }

            dispatcher.K(context, text, envelope);
        }

        public void D(HttpContext context, SoapEnvelope envelope)
        {
            using (StringWriter stringWriter = new StringWriter())
            {
                try
                {
                    if (serializer == null)
                    {
                        serializer = new XmlSerializer(typeof(SoapEnvelope));
                    }

                    // Serialized to a string first so the three text replacements below run on the
                    // whole document before it is sent.
                    serializer.Serialize(stringWriter, envelope, envelope.Xmlns);
                    string text = stringWriter.ToString();
                    text = text.Replace(OPS.K(326989), OPS.K(327092));
                    text = text.Replace(OPS.K(327316), string.Empty);
                    text = text.Replace(OPS.K(327335), OPS.K(327414));
                    context.SendAndClose(text, OPS.K(327491));
                }
                catch (Exception value)
                {
                    // A serialization or send failure is only logged, and no reply is written in
                    // that case.
                    log.Error(OPS.K(327538), value);
                }
            }
        }

        public void D(HttpContext context, int errorCode, string errorDescription)
        {
            SoapEnvelope envelope = new SoapEnvelope();
            envelope.Header = null;
            envelope.Body = new SoapBody
            {
                Fault = new SoapFault
                {
                    FaultCode = OPS.K(327641),
                    FaultString = OPS.K(327658),
                    Details = new SoapFaultDetails
                    {
                        Content = new UpnPError
                        {
                            ErrorCode = errorCode,
                            ErrorDescription = errorDescription
                        }
                    }
                }
            };
            // The status is set before D runs, because D sends and closes the response.
            context.Response.StatusCode = 500;
            D(context, envelope);
        }
    }
}
