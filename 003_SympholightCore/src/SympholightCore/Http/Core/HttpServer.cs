using System;
using System.Collections.Generic;
using System.Net;
using System.Reflection;
using System.Text;
using System.Threading;
using log4net;
using Torverex.Contracts.Internal;

namespace SympholightCore.Http.Core
{
    /// <summary>
    /// The core's built-in HTTP server. Each request goes to the registered handler whose key is
    /// the longest match for the request path; users added with <see cref="AddUser"/> log in with
    /// basic authentication wherever the handler asks for it.
    /// </summary>
    public sealed class HttpServer : IDisposable
    {
        private readonly IUserAuthorization userAuthorization;
        private readonly List<IHttpRequestHandler> handlers = new List<IHttpRequestHandler>();
        private readonly Dictionary<string, string> users = new Dictionary<string, string>();
        private readonly object sync = new object();
        private HttpListener listener;
        private Thread listenerThread;

        public HttpServer(IUserAuthorization userAuthorization)
        {
            this.userAuthorization = userAuthorization;
            this.NetworkInterface = IPAddress.Any.ToString();
            this.Log = LogManager.GetLogger("SympholightCore", "HttpServer");
        }

        /// <summary>
        /// The address to listen on; "0.0.0.0" listens on every address.
        /// </summary>
        public string NetworkInterface { get; set; }

        public int Port { get; set; }

        /// <summary>
        /// The realm named in the login prompt.
        /// </summary>
        public string Realm { get; set; }

        public ILog Log { get; }

        public bool IsRunning
        {
            get { return this.listener != null; }
        }

        public bool HasUsers
        {
            get
            {
                lock (this.sync)
                {
                    return this.users.Count > 0;
                }
            }
        }

        /// <summary>
        /// Throws for a key that cannot route: null, or one that neither is empty nor starts with
        /// '/'.
        /// </summary>
        public static void CheckForValidHandlerKey(string key)
        {
            if (key == null)
            {
                throw new ArgumentNullException(nameof(key));
            }
            if (key.Length > 0 && key[0] != '/')
            {
                throw new ArgumentException("A handler key must be empty or start with '/': " + key, nameof(key));
            }
        }

        /// <summary>
        /// Adds a login. The password is the one kept in the configuration: the Base64 form of its
        /// hash.
        /// </summary>
        public void AddUser(string userName, string passwordHash)
        {
            lock (this.sync)
            {
                this.users[userName] = passwordHash;
            }
        }

        public void ClearUsers()
        {
            lock (this.sync)
            {
                this.users.Clear();
            }
        }

        public void AddHandler(IHttpRequestHandler handler)
        {
            if (handler == null)
            {
                throw new ArgumentNullException(nameof(handler));
            }
            lock (this.sync)
            {
                this.handlers.Add(handler);
            }
        }

        /// <summary>
        /// The server's name and version, shown at the foot of generated pages.
        /// </summary>
        internal string H()
        {
            return "SympholightCore/" + Assembly.GetExecutingAssembly().GetName().Version;
        }

        public void Start()
        {
            lock (this.sync)
            {
                if (this.listener != null)
                {
                    return;
                }
                string host = string.IsNullOrEmpty(this.NetworkInterface) || this.NetworkInterface == IPAddress.Any.ToString() ? "*" : this.NetworkInterface;
                var httpListener = new HttpListener();
                httpListener.Prefixes.Add(string.Format("http://{0}:{1}/", host, this.Port));
                try
                {
                    httpListener.Start();
                }
                catch (Exception ex)
                {
                    httpListener.Close();
                    throw new HttpException(string.Format("Cannot listen on {0}:{1}.", host, this.Port), ex);
                }
                this.listener = httpListener;
                this.listenerThread = new Thread(() => this.Listen(httpListener)) { IsBackground = true, Name = "HttpServer" };
                this.listenerThread.Start();
            }
            this.Log.InfoFormat("HTTP server listening on {0}:{1}", this.NetworkInterface, this.Port);
        }

        public void Stop()
        {
            HttpListener httpListener;
            lock (this.sync)
            {
                httpListener = this.listener;
                this.listener = null;
            }
            if (httpListener == null)
            {
                return;
            }
            try
            {
                httpListener.Close();
            }
            catch (Exception ex)
            {
                throw new HttpException("Cannot stop the HTTP server.", ex);
            }
        }

        public void Dispose()
        {
            this.Stop();
        }

        /// <summary>
        /// The handler for a path: the one with the longest key that equals the path or is
        /// followed in it by '/'. A key ending in '/' also takes the path without that slash, and
        /// the empty key takes every path. A key is matched from the root even where it lacks the
        /// leading '/'.
        /// </summary>
        internal IHttpRequestHandler FindHandler(string path)
        {
            IHttpRequestHandler found = null;
            int foundLength = -1;
            lock (this.sync)
            {
                foreach (IHttpRequestHandler handler in this.handlers)
                {
                    string key = handler.Key ?? string.Empty;
                    if (key.Length > 0 && key[0] != '/')
                    {
                        key = "/" + key;
                    }
                    string trimmed = key.TrimEnd('/');
                    bool matches = key.Length == 0
                        || path == key
                        || path == trimmed
                        || path.StartsWith(trimmed + "/", StringComparison.Ordinal);
                    if (matches && key.Length > foundLength)
                    {
                        found = handler;
                        foundLength = key.Length;
                    }
                }
            }
            return found;
        }

        private void Listen(HttpListener httpListener)
        {
            while (true)
            {
                HttpListenerContext listenerContext;
                try
                {
                    listenerContext = httpListener.GetContext();
                }
                catch (Exception)
                {
                    // Closed by Stop.
                    return;
                }
                ThreadPool.QueueUserWorkItem(state => this.Process((HttpListenerContext)state), listenerContext);
            }
        }

        private void Process(HttpListenerContext listenerContext)
        {
            var context = new HttpContext(this, listenerContext);
            string path = context.Request.Url.AbsolutePath;
            try
            {
                IHttpRequestHandler handler = this.FindHandler(path);
                if (handler == null)
                {
                    context.CloseWithHttpError(HttpStatusCode.NotFound, "Resource requested does not exist.");
                    return;
                }
                if (this.HasUsers && handler.RequiresAuthentication(this, path) && !this.IsAuthenticated(context.Request))
                {
                    context.Response.AddHeader("WWW-Authenticate", string.Format("Basic realm=\"{0}\"", this.Realm));
                    context.CloseWithHttpError(HttpStatusCode.Unauthorized);
                    return;
                }
                handler.Handle(context);
            }
            catch (Exception ex)
            {
                this.Log.Error("Request to " + path + " failed.", ex);
                if (!context.Response.IsClosed)
                {
                    try
                    {
                        context.CloseWithHttpError(HttpStatusCode.InternalServerError);
                    }
                    catch (Exception)
                    {
                        // Headers were sent already; only closing is left.
                    }
                }
            }
            finally
            {
                try
                {
                    context.Response.Close();
                }
                catch (Exception)
                {
                }
            }
        }

        private bool IsAuthenticated(HttpRequest request)
        {
            string header = request.Headers["Authorization"];
            if (header == null || !header.StartsWith("Basic ", StringComparison.OrdinalIgnoreCase))
            {
                return false;
            }
            string credentials;
            try
            {
                credentials = Encoding.UTF8.GetString(Convert.FromBase64String(header.Substring(6).Trim()));
            }
            catch (FormatException)
            {
                return false;
            }
            int colon = credentials.IndexOf(':');
            if (colon < 0)
            {
                return false;
            }
            string userName = credentials.Substring(0, colon);
            string passwordHash = Convert.ToBase64String(this.userAuthorization.GetPasswordHash(credentials.Substring(colon + 1)));
            lock (this.sync)
            {
                return this.users.TryGetValue(userName, out string stored) && stored == passwordHash;
            }
        }
    }
}
