using System;
using System.Collections.Specialized;
using System.IO;
using System.Net;

namespace SympholightCore.Http.Core
{
    /// <summary>
    /// The request part of an <see cref="HttpContext"/>, with the method as an <see cref="Core.HttpMethod"/>.
    /// </summary>
    public sealed class HttpRequest
    {
        private readonly HttpListenerRequest request;

        internal HttpRequest(HttpListenerRequest request)
        {
            this.request = request;
            this.HttpMethod = ParseMethod(request.HttpMethod);
        }

        public HttpMethod HttpMethod { get; }

        public Uri Url
        {
            get { return this.request.Url; }
        }

        /// <summary>
        /// The path and query as requested, %-escapes decoded, so that a menu named with spaces
        /// is matched by its name.
        /// </summary>
        public string RawUrl
        {
            get { return Uri.UnescapeDataString(this.request.RawUrl); }
        }

        public NameValueCollection QueryString
        {
            get { return this.request.QueryString; }
        }

        public NameValueCollection Headers
        {
            get { return this.request.Headers; }
        }

        public IPEndPoint RemoteEndPoint
        {
            get { return this.request.RemoteEndPoint; }
        }

        public Version ProtocolVersion
        {
            get { return this.request.ProtocolVersion; }
        }

        public string ContentType
        {
            get { return this.request.ContentType; }
        }

        public Stream InputStream
        {
            get { return this.request.InputStream; }
        }

        private static HttpMethod ParseMethod(string method)
        {
            HttpMethod result;
            // Enum names are Pascal case, request methods upper case ("GET" is Get).
            if (!string.IsNullOrEmpty(method) && Enum.TryParse(method, true, out result) && result != HttpMethod.Unknown)
            {
                return result;
            }
            return HttpMethod.Unknown;
        }
    }
}
