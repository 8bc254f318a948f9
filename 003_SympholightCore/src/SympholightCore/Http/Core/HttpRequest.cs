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

        /// <summary>
        /// The posted body. A body up to <see cref="KeptBodyLimit"/> bytes is kept, and each reader
        /// gets it from its start: the admin UI's menu reads a posted form before its pages see the
        /// request, and an upload page (a licence file, a certificate) then reads the same body.
        /// </summary>
        public Stream InputStream
        {
            get
            {
                long length = this.request.ContentLength64;
                if (length < 0 || length > KeptBodyLimit)
                {
                    return this.request.InputStream;
                }
                if (this.body == null)
                {
                    using (var copy = new MemoryStream())
                    {
                        this.request.InputStream.CopyTo(copy);
                        this.body = copy.ToArray();
                    }
                }
                return new MemoryStream(this.body, false);
            }
        }

        private const long KeptBodyLimit = 16 * 1024 * 1024;

        private byte[] body;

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
