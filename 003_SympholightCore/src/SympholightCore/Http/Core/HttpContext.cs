using System;
using System.IO;
using System.Net;
using System.Text;
using HttpMultipartParser;

namespace SympholightCore.Http.Core
{
    /// <summary>
    /// One request to the built-in <see cref="HttpServer"/>, with the helpers the handlers use to
    /// read the body and to answer.
    /// </summary>
    public sealed class HttpContext
    {
        internal HttpContext(HttpServer server, HttpListenerContext context)
        {
            this.Server = server;
            this.Request = new HttpRequest(context.Request);
            this.Response = new HttpResponse(context.Response);
        }

        public HttpServer Server { get; }

        public HttpRequest Request { get; }

        public HttpResponse Response { get; }

        /// <summary>
        /// Sends the text, UTF-8 encoded, with the current status code and closes the response.
        /// </summary>
        public void SendAndClose(string text, string contentType)
        {
            this.SendAndClose(Encoding.UTF8.GetBytes(text ?? string.Empty), contentType);
        }

        /// <summary>
        /// Sends the data with the current status code and closes the response. A HEAD request
        /// gets the headers only.
        /// </summary>
        public void SendAndClose(byte[] data, string contentType)
        {
            try
            {
                this.Response.ContentType = contentType;
                this.Response.ContentLength = data.Length;
                if (this.Request.HttpMethod != HttpMethod.Head)
                {
                    this.Response.OutputStream.Write(data, 0, data.Length);
                }
            }
            catch (HttpListenerException ex)
            {
                this.Server.Log.Debug("Client went away while sending the response.", ex);
            }
            finally
            {
                this.Response.Close();
            }
        }

        /// <summary>
        /// Answers with the status code and a short plain text page; without a message the text is
        /// the status name.
        /// </summary>
        public void CloseWithHttpError(HttpStatusCode statusCode, string message = null)
        {
            this.Response.StatusCode = (int)statusCode;
            this.SendAndClose(string.Format("{0} {1}", (int)statusCode, message ?? statusCode.ToString()), "text/plain; charset=utf-8");
        }

        /// <summary>
        /// Writes the request body to target. A multipart/form-data body gives the content of its
        /// first file part, and fileName that part's file name; any other body is copied as it
        /// is, with fileName null. Returns false for a body longer than maxLength or a multipart
        /// body without a file part.
        /// </summary>
        public bool GetRequestContent(Stream target, long maxLength, out string fileName)
        {
            fileName = null;
            string contentType = this.Request.ContentType;
            if (contentType == null || !contentType.StartsWith("multipart/form-data", StringComparison.OrdinalIgnoreCase))
            {
                return CopyLimited(this.Request.InputStream, target, maxLength);
            }

            string partName = null;
            string firstName = null;
            long written = 0;
            bool tooLong = false;
            var parser = new StreamingMultipartFormDataParser(this.Request.InputStream, Encoding.UTF8);
            parser.FileHandler += (name, partFileName, partContentType, partDisposition, buffer, count) =>
            {
                // Only the first file part is kept.
                if (partName == null)
                {
                    partName = name;
                    firstName = partFileName;
                }
                if (name != partName || partFileName != firstName || tooLong)
                {
                    return;
                }
                written += count;
                if (written > maxLength)
                {
                    tooLong = true;
                    return;
                }
                target.Write(buffer, 0, count);
            };
            parser.Run();
            fileName = firstName;
            return partName != null && !tooLong;
        }

        private static bool CopyLimited(Stream source, Stream target, long maxLength)
        {
            byte[] buffer = new byte[81920];
            long total = 0;
            int read;
            while ((read = source.Read(buffer, 0, buffer.Length)) > 0)
            {
                total += read;
                if (total > maxLength)
                {
                    return false;
                }
                target.Write(buffer, 0, read);
            }
            return true;
        }
    }
}
