/*
 * Serves the "/admin" area: it routes each request to the index page, to embedded static files, or
 * to the first registered admin page whose URI prefix matches, then wraps the result in the master
 * page. AdminPageMenu owns the page lists and decides routing and navigation; AdminPageBase runs
 * its modules in order and merges their results into one AdminPageMessage. An
 * AdminPageExternalForward result means the response was already sent and stops all further
 * rendering. Post-send actions gathered from messages run only after SendAndClose has returned.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.CodeDom.Compiler;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;
using Torverex.Base.Utils;
using Torverex.Base.Utils.CustomAttributes;
using Torverex.Contracts.Internal;
using Torverex.Sympholight.Engine.Management;
using SympholightCore.Engine;
using SympholightCore.Http.Core;
using HttpContext = SympholightCore.Http.Core.HttpContext;

namespace SympholightCore.Http.AdminPages
{

    internal partial class AdminPageMenu : IHttpRequestHandler, IAdminPageMenu
    {
        public static string Name;

        /// <summary>
        /// Built from the assembly version plus the service release number of the first
        /// ApplicationServiceReleaseVersionNumberAttribute, so the assembly must carry that
        /// attribute or type initialization fails on the [0] index.
        /// </summary>
        public static readonly string SemanticVersion = System.Reflection.Assembly.GetExecutingAssembly()
            .GetName().Version.ToVersionString(((ApplicationServiceReleaseVersionNumberAttribute)System.Reflection.Assembly.GetExecutingAssembly()
                .GetCustomAttributes(typeof(ApplicationServiceReleaseVersionNumberAttribute), false)[0])
            .ServiceReleaseNumber);

        public static readonly EndpointProcessingResult[] DefaultPages = new EndpointProcessingResult[]
        {
            new AdminPageExternalForward(),
        };

        /// <summary>
        /// Prefixes checked ordinally by RequiresAuthentication; using the const
        /// EmbeddedFileBasePath here is fine despite its later declaration, because constants are
        /// resolved at compile time.
        /// </summary>
        private static readonly string[] NotAuthenticatedPaths = new string[]
        {
            EmbeddedFileBasePath,
            "/api/",
            "/content",
            "/startupsplash"
        };

        private const string EmbeddedFileBasePath = "SympholightCore.Http.AdminPages.FileResources";

        private readonly IPlatformFeatures _platformFeatures;
        /// <summary>
        /// All registered pages, in registration order; Process tries them in this order, so an
        /// earlier page with a shorter matching Uri takes precedence.
        /// </summary>
        private readonly List<AdminPageBase> _pages;
        /// <summary>
        /// Subset of _pages that do not require authentication, shown in the navigation while the
        /// server has no users.
        /// </summary>
        private readonly List<AdminPageBase> _pagesNoAuthentication;
        private readonly ReadOnlyCollection<AdminPageBase> _pagesReadOnly;

        public AdminPageMenu(IPlatformFeatures platformFeatures)
        {
            _platformFeatures = platformFeatures;
            _pages = new List<AdminPageBase>();
            _pagesNoAuthentication = new List<AdminPageBase>();
            // A live read-only view, so later Register and Unregister calls show through Menus
            // without rebuilding it.
            _pagesReadOnly = _pages.AsReadOnly();
        }

        public string Key { get { return @"/admin"; } }

        public ReadOnlyCollection<AdminPageBase> Menus
        {
            get { return _pagesReadOnly; }
        }

        public void Register(AdminPageBase adminPage)
        {
            if (adminPage == null)
            {
                throw new ArgumentNullException("adminPage");
            }
            // AdminPageBase does not override Equals, so this blocks registering the same instance
            // twice, not two pages with equal Uri values.
            if (_pages.Contains(adminPage))
            {
                throw new ArgumentException("The page is already registered.");
            }
            _pages.Add(adminPage);

            // The authentication flag is read once at registration; it is readonly in
            // AdminPageBase, so the two lists stay consistent.
            if (!adminPage.RequiresAuthentication)
            {
                _pagesNoAuthentication.Add(adminPage);
            }
        }

        public void Unregister(AdminPageBase adminPage)
        {
            if (adminPage == null)
            {
                throw new ArgumentNullException("adminPage");
            }
            // Remove is a no-op for a page that is not in a list, so unregistering an unknown page
            // does not throw.
            _pages.Remove(adminPage);
            _pagesNoAuthentication.Remove(adminPage);
        }

        public void HandleWithAuthentication(HttpContext context)
        {
            // Passes false, so pages can refuse the request in AdminPageBase.Respond; Handle
            // passes true and is never refused there.
            Process(context, false);
        }

        public bool RequiresAuthentication(HttpServer server, string url)
        {
            foreach (string remainingUrl in NotAuthenticatedPaths)
            {
                // A plain ordinal prefix test, e.g. "/api/status" and "/contents" both match and
                // skip authentication.
                if (url.StartsWith(remainingUrl, StringComparison.Ordinal))
                {
                    return false;
                }
            }
            // With no users configured nothing outside the listed prefixes needs credentials
            // either.
            return server.HasUsers;
        }

        public void Handle(HttpContext context)
        {
            Process(context, true);
        }

        public static AdminPageMessage GenerateMessage(HttpContext context, HttpStatusCode statusCode, string message, bool showPopup = true)
        {
            // Inserts a space before every capital letter except the first, e.g. NotFound becomes
            // "Not Found" and InternalServerError becomes "Internal Server Error".
            string statusCodeString = Regex.Replace(statusCode.ToString(), "(?!(^[A-Z]))([A-Z])", " $2");

            string messageHtml = "<h1>" + Environment.NewLine
                + (message ?? statusCodeString) + "</h1>" + Environment.NewLine
                + String.Format("<h3>{0} ({1})</h3>", statusCodeString, (int)statusCode) + Environment.NewLine
                + "Requested Page: " + HttpUtility.HtmlEncode(context.Request.Url.AbsolutePath) + "<br/>" + Environment.NewLine
                + String.Format("Response Time (UTC): {0}", DateTime.UtcNow) + Environment.NewLine
                + "SympholightCore Version: " + SemanticVersion + " (R" + CurrentRevision + ")<br/>" + Environment.NewLine + "<br/>";
            // With a popup the HTML is wrapped in a modal with one OK button; otherwise the bare
            // fragment is returned for embedding.
            if (showPopup)
            {
                AdminPageModal modal = new AdminPageModal { Title = "SympholightCore", Message = messageHtml };
                modal.AddButton("OK");
             return new AdminPageMessage("SympholightCore", modal.Generate(), statusCode);
            }
            else
            {
                return new AdminPageMessage("SympholightCore", messageHtml, statusCode);
            }
        }

        private void Process(HttpContext context, bool ignoreAuthentication)
        {
            // Removing Key keeps the leading '/'. For example, "/admin/foo" becomes "/foo", and
            // "/admin" becomes an empty string.
            string url = context.Request.RawUrl.Substring(Key.Length);

            // Only "/admin/" reaches the index page; a bare "/admin" leaves an empty string and is
            // routed below to the page whose Uri is empty.
            if (url == "/")
            {
                AdminPageIndex indexPage = new AdminPageIndex();
                context.SendAndClose(indexPage.Generate(), "text/html");
                return;
            }
            else
            {
                // "/js" has no trailing slash, so any path starting with "/js" is treated as a
                // file resource.
                if (url.StartsWith("/img/", StringComparison.Ordinal) || url.StartsWith("/css/", StringComparison.Ordinal) || url.StartsWith("/js", StringComparison.Ordinal))
                {
                    ReturnFileResource(context, url);
                    return;
                }
            }

            AdminPageMaster page = new AdminPageMaster(_platformFeatures);
            AdminPageBase activeAdminPageBase = null;
            Action postSendAction = null;

            // Read once so the route check and the navigation list see the same user state for
            // this request.
            bool hasUsers = context.Server.HasUsers;


            // Normalizes "/admin" to "/" so the length-1 rule below can select the root page.
            if (string.IsNullOrEmpty(url))
            {
                url = "/";
            }
            for (int i = 0; i < _pages.Count; i++)
            {
                AdminPageBase adminPageBase = _pages[i];
                // The root url "/" matches only a page with an empty Uri; any longer url matches a
                // non-empty Uri by prefix, e.g. Uri "settings" matches "/settings/network".
                if ((url.Length == 1 && adminPageBase.Uri.Length == 0) || (url.Length > 1 && adminPageBase.Uri.Length > 0 && url.StartsWith("/" + adminPageBase.Uri, StringComparison.Ordinal)))
                {
                    activeAdminPageBase = adminPageBase;
                    // A null result keeps the loop going, so a later matching page can still
                    // answer while activeAdminPageBase keeps the last match.
                    EndpointProcessingResult processingResult = adminPageBase.Respond(context, url, ignoreAuthentication, hasUsers);
                    if (processingResult != null)
                    {
                        AdminPageMessage adminPageMessage = processingResult as AdminPageMessage;
                        AdminPageExternalForward adminPageExternalForward = processingResult as AdminPageExternalForward;
                        if (adminPageMessage != null)
                        {
                            page.Message = adminPageMessage.HtmlCode;
                            context.Response.StatusCode = (int)adminPageMessage.HttpResponseCode;
                            postSendAction = adminPageMessage.PostSendAction;
                            break; // use page produced by responder
                        }
                        // A result that is neither a message nor a forward ends the search and
                        // renders the page without a message.
                        if (adminPageExternalForward == null)
                        {
                            break;
                        }
                        // Returning here skips page generation and SendAndClose, because the
                        // forwarded result has already written the response.
                        return; // we already sent the response
                    }
                }
            }

            // Users present shows every page in the navigation; otherwise only pages that need no
            // authentication.
            page.CurrentPage = new AdminPageNavigation(activeAdminPageBase)
            {
                Pages = hasUsers ? _pages : _pagesNoAuthentication
            }.Generate();
            if (activeAdminPageBase != null)
            {
                page.Title += " – " + activeAdminPageBase.Title;
            }
            else
            {
                // Reached when no page matched at all; the title stays unchanged and the status
                // becomes 404.
                AdminPageMessage message = GenerateMessage(context, HttpStatusCode.NotFound, "This page does not exist.");

                page.Message = message.HtmlCode;
                context.Response.StatusCode = (int)message.HttpResponseCode;
            }

            context.SendAndClose(page.Generate(), "text/html");
            // Runs after the response is sent and closed, so the client has the page before these
            // actions start.
            if (postSendAction != null)
            {
                postSendAction();
            }
        }

        private static void ReturnFileResource(HttpContext context, string relativeUrl)
        {
            try
            {
                // Maps the URL onto a manifest resource name by turning slashes into dots, e.g.
                // "/css/site.css" becomes
                // "SympholightCore.Http.AdminPages.FileResources.css.site.css".
                string embeddedFileUri = EmbeddedFileBasePath + relativeUrl.Replace("..", ".").Replace("/", ".");
                Assembly executingAssembly = System.Reflection.Assembly.GetExecutingAssembly();
                using (Stream resourceStream = executingAssembly.GetManifestResourceStream(embeddedFileUri))
                {
                    if (resourceStream != null)
                    {
                        // Headers are set for every method, but the body is copied only for GET,
                        // so other methods get length and type without content.
                        context.Response.ContentLength = resourceStream.Length;
                        context.Response.ContentType = Torverex.Base.Utils.MimeTypeUtility.GetMimeType(relativeUrl);
                        if (HttpMethod.Get == context.Request.HttpMethod)
                        {
                            try
                            {
                                resourceStream.CopyTo(context.Response.OutputStream);
                            }
                            catch (Exception ex)
                            {
                                context.Server.Log.Error("Transfer via network of a page resource failed.", ex);
                            }
                        }
                        context.Response.Close();
                    }
                    else
                    {
                        // A missing resource yields a null stream and a 404.
                        context.CloseWithHttpError(HttpStatusCode.NotFound, "The requested resource could not be found.");
                    }
                }
            }
            catch (Exception)
            {
                context.CloseWithHttpError(HttpStatusCode.NotFound, "The requested resource could not be found.");
            }
        }
    }

    /// <summary>
    /// One admin page: a title, a URI segment under "/admin", an authentication flag and an ordered
    /// list of modules that build its content.
    /// </summary>
    internal sealed class AdminPageBase
    {
        private readonly List<AdminPageModuleBase> _modules;

        private readonly string _title;
        private readonly string _uri;
        private readonly bool _requiresAuthentication;
        private readonly IReadOnlyList<AdminPageModuleBase> _readOnlyList;

        public AdminPageBase(string title, string uri, bool requiresAuthentication = true)
        {
            _title = title;
            _uri = uri;
            _requiresAuthentication = requiresAuthentication;
            _modules = new List<AdminPageModuleBase>();
            _readOnlyList = new ReadOnlyCollection<AdminPageModuleBase>(_modules);
        }

        public string Title { get { return _title; } }

        public string Uri { get { return _uri; } }

        public bool RequiresAuthentication
        {
            get
            {
                return _requiresAuthentication;
            }
        }

        public IReadOnlyList<AdminPageModuleBase> Modules
        {
            get { return _readOnlyList; }
        }

        public void AddModule(AdminPageModuleBase module)
        {
            // Duplicate modules are ignored silently, unlike AdminPageMenu.Register, which throws
            // on duplicates.
            if (!_modules.Contains(module))
            {
                _modules.Add(module);
            }
        }

        public void RemoveModule(AdminPageModuleBase module)
        {
            _modules.Remove(module);
        }

        public EndpointProcessingResult Respond(HttpContext context, string url, bool isLocalConnection, bool hasUsers)
        {
            AdminPageBase.ThreadHolder holder = new AdminPageBase.ThreadHolder();
            // Strips "/" plus Uri, e.g. "/settings/network" with Uri "settings" becomes
            // "/network", and "/" with an empty Uri becomes an empty string.
            url = url.Substring(Uri.Length + 1);
            string moduleContent = string.Empty;
            string modalHtmlCode = null;

            // isLocalConnection receives the ignoreAuthentication value from
            // AdminPageMenu.Process, so requests from Handle always pass this check.
            if ((_requiresAuthentication || hasUsers) && !isLocalConnection)
            {
                return AdminPageMenu.GenerateMessage(context, HttpStatusCode.Unauthorized
                    , context.Request.Headers.AllKeys.Contains("Authorization") ? "You are not authorized to access this resource."
                    : "Please provide your credentials to access this page.");
            }

            if (_modules.Count == 0)
            {
                return AdminPageMenu.GenerateMessage(context, HttpStatusCode.InternalServerError, "This admin page was not configured properly.");
            }

            HttpStatusCode? responseCode = null;
            holder.actions = new List<Action>();

            // manual settings POST parameter parsing (unchecked, non-UTF-8 encoded parameter names will lead to a fault)
            NameValueCollection additionalSettings = null;
            // Requests to these two URLs leave additionalSettings null and the body unread here.
            if (context.Request.HttpMethod == HttpMethod.Post && !url.ToLowerInvariant().Contains("/settingsmanagement/setupdevice") && !url.EndsWith("sympholight/admin/lightscriptsbackup/settings/restore", true, CultureInfo.InvariantCulture))
            {
                //deserialize post parameters
                for (int i = 0; i < _modules.Count; i++)
                {
                    // The body is read for the first module that asks for parsed parameters and
                    // the loop then stops; disposing the StreamReader also disposes the request
                    // stream, so it cannot be read a second time.
                    if (_modules[i].ParseParameters)
                    {
                        using (StreamReader streamReader = new StreamReader(context.Request.InputStream, System.Text.Encoding.UTF8))
                        {
                            string requestBodyContent = streamReader.ReadToEnd();
                            additionalSettings = HttpUtility.ParseQueryString(requestBodyContent);
                        }
                        break;
                    }
                }
            }

            // Every module runs in order with the same url and settings; their message results are
            // concatenated rather than replacing each other.
            for (int i = 0; i < _modules.Count; i++)
            {
                AdminPageModuleBase adminPageModuleBase = _modules[i];
                EndpointProcessingResult[] results = adminPageModuleBase.Process(context, this, url, hasUsers, additionalSettings);
                if (results != null)
                {
                    for (int j = 0; j < results.Length; j++)
                    {
                        // A forward returns at once, so later results and later modules are
                        // skipped and collected actions are dropped.
                        if (results[j] is AdminPageExternalForward)
                        {
                            return (AdminPageExternalForward)results[j];
                        }

                        AdminPageMessage message = results[j] as AdminPageMessage;
                        if (message != null)
                        {
                            AdminPageModal modal = new AdminPageModal
                            {
                                Title = message.Title,
                                Message = message.HtmlCode
                            };
                            modal.AddButton("OK");
                            moduleContent += modal.Generate();
                            if (!string.IsNullOrEmpty(message.PopupHtmlCode))
                            {
                                // The last non-empty popup wins, and responseCode below likewise
                                // keeps the status of the last message.
                                modalHtmlCode = message.PopupHtmlCode;
                            }
                            responseCode = message.HttpResponseCode;

                            if (message.PostSendAction != null)
                            {
                                holder.actions.Add(message.PostSendAction);
                            }
                        }
                    }
                }
            }

            Action postSendAction = null;

            if(holder.actions.Count > 0)
            {
                // All collected actions are bundled into one delegate so the caller can run them
                // after sending.
                postSendAction = holder.RunAllTasks;
            }

            // No module produced a message, which is treated as an unimplemented page and gives
            // 404.
            if (responseCode == null)
            {
                return AdminPageMenu.GenerateMessage(context, HttpStatusCode.NotFound, "The page you requested is not implemented.");
            }

            return new AdminPageMessage(Title, moduleContent, modalHtmlCode, responseCode.Value, postSendAction);
        }

        /// <summary>
        /// Holds the post-send actions so one bound method can run them all later.
        /// </summary>
        class ThreadHolder
        {
            public List<Action> actions;

            public void RunAllTasks()
            {
                // Runs actions in the order the modules produced them; an exception stops the
                // remaining actions.
                for(int i= 0; i < actions.Count; i++)
                {
                    actions[i].Invoke();
                }
            }
        }
    }

    /// <summary>
    /// Marker result telling the callers that the response has already been written and must not be
    /// rendered again.
    /// </summary>
    internal class AdminPageExternalForward : EndpointProcessingResult
    {
        public AdminPageExternalForward() { }
    }

    internal class AdminPageMessage : EndpointProcessingResult
    {
        readonly string _title;
        readonly string _htmlCode;
        readonly string _popupHtmlCode;
        readonly HttpStatusCode _httpResponseCode;
        readonly Action _postSendAction;

        public AdminPageMessage(string title, string htmlCode, HttpStatusCode responseCode = HttpStatusCode.OK, Action postSendAction = null)
        {
            _title = title;
            _htmlCode = htmlCode;
            // Empty rather than null, so Respond's IsNullOrEmpty check treats messages built this
            // way as having no popup.
            _popupHtmlCode = string.Empty;
            _httpResponseCode = responseCode;
            _postSendAction = postSendAction;
        }

        public AdminPageMessage(string title, string htmlCode, string popupHtmlCode, HttpStatusCode responseCode = HttpStatusCode.OK, Action postSendAction = null)
        {
            _title = title;
            _htmlCode = htmlCode;
            _popupHtmlCode = popupHtmlCode;
            _httpResponseCode = responseCode;
            _postSendAction = postSendAction;
        }

        public string Title { get { return _title; } }

        public string HtmlCode { get { return _htmlCode; } }

        public string PopupHtmlCode { get { return _popupHtmlCode; } }

        public HttpStatusCode HttpResponseCode { get { return _httpResponseCode; } }

        public Action PostSendAction { get { return _postSendAction; } }
    }
}
