using System.IO;
using System.Net;

namespace SympholightCore.Http.Core
{
    /// <summary>
    /// The response part of an <see cref="HttpContext"/>.
    /// </summary>
    public sealed class HttpResponse
    {
        private readonly HttpListenerResponse response;

        internal HttpResponse(HttpListenerResponse response)
        {
            this.response = response;
        }

        public int StatusCode
        {
            get { return this.response.StatusCode; }
            set { this.response.StatusCode = value; }
        }

        public string ContentType
        {
            get { return this.response.ContentType; }
            set { this.response.ContentType = value; }
        }

        public long ContentLength
        {
            get { return this.response.ContentLength64; }
            set { this.response.ContentLength64 = value; }
        }

        public string RedirectLocation
        {
            get { return this.response.RedirectLocation; }
            set { this.response.RedirectLocation = value; }
        }

        public Stream OutputStream
        {
            get { return this.response.OutputStream; }
        }

        /// <summary>
        /// True once the response was closed, by a handler or by the server.
        /// </summary>
        internal bool IsClosed { get; private set; }

        public void AddHeader(string name, string value)
        {
            this.response.AddHeader(name, value);
        }

        public void Close()
        {
            if (this.IsClosed)
            {
                return;
            }
            this.IsClosed = true;
            this.response.Close();
        }
    }
}
