/*
 * Routes requests under "/patterns". The icon and a few content URLs are served straight from
 * embedded resources; every other URL is matched against the registered UiPage list, and the
 * matched page's HTML is wrapped in a header page together with a generated menu. Pages must be
 * registered with AddUiPage before requests arrive: menus drives both the lookup and the menu, and
 * unauthenticatedMenus is the subset listed when the server has no users. Handle treats the caller
 * as authenticated and Initialize(HttpContext) does not, and GetErrorPage builds the error body
 * used here and by UiPage.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Reflection;
using System.Text.RegularExpressions;
using Torverex.Base.Utils;
using Torverex.Base.Utils.CustomAttributes;
using Torverex.Contracts.Internal;
using SympholightCore.Http.Core;
using SympholightCore.Http.Modules.UserInterface.Pages;

namespace SympholightCore.Http.Modules.UserInterface
{
    internal class PatternUserInterfaceModule : IOldPatternsUi, IHttpRequestHandler
    {
        private readonly IPlatformFeatures platformFeatures;

#pragma warning disable S2386 // Mutable fields should not be "public static"
        public static string PatternThumbnailsFolder;
#pragma warning restore S2386 // Mutable fields should not be "public static"

        public PatternUserInterfaceModule(IPlatformFeatures platformFeatures)
        {
            this.platformFeatures = platformFeatures;
            // menus is already set by its field initializer when this runs, and the read-only
            // wrapper sees later AddUiPage and RemoveUiPage changes without being rebuilt.
            publicMenus = menus.AsReadOnly();
        }

        /// <summary>
        /// Indexing [0] means type initialization fails if the assembly carries no
        /// ApplicationServiceReleaseVersionNumberAttribute.
        /// </summary>
        public static readonly string Version = MiscExtensions.ToVersionString(
            Assembly.GetExecutingAssembly().GetName().Version,
            ((ApplicationServiceReleaseVersionNumberAttribute)Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(ApplicationServiceReleaseVersionNumberAttribute), false)[0]).ServiceReleaseNumber);

        /// <summary>
        /// A module returning this array makes UiPage.Resolve hand back the ResultsPage, and
        /// Initialize then returns without sending anything.
        /// </summary>
        public static readonly UiPageResult[] LastPatternResult = [new ResultsPage()];

        /// <summary>
        /// RequiresAuthentication compares these with an ordinal StartsWith, so case must match
        /// exactly.
        /// </summary>
        private static readonly string[] unauthenticatedUrlPrefixes =
        [
            "/resx/",
            "/patterns/show_file_wav",
            "/patterns/get_patterns_as_list",
            "/patterns/validate_pattern"
        ];

        #region IUiModuleBase Members

        public string Key => "/patterns";

        #endregion

        #region IUiModuleMenu Members

        private readonly List<UiPage> menus = [];
        private readonly List<UiPage> unauthenticatedMenus = [];
        private readonly System.Collections.ObjectModel.ReadOnlyCollection<UiPage> publicMenus;

        public System.Collections.ObjectModel.ReadOnlyCollection<UiPage> Menus => publicMenus;

        /// <summary>
        /// Registration order is the match order in Initialize, where the first matching page that
        /// yields a result wins. Adding the same page twice throws, and pages that need no
        /// authentication are also listed for servers without users.
        /// </summary>
        public void AddUiPage(UiPage menu)
        {
            if (menu == null)
            {
                throw new ArgumentNullException(nameof(menu));
            }

            if (menus.Contains(menu))
            {
                throw new ArgumentException(@"Menu already assigned");
            }

            menus.Add(menu);
            if (!menu.RequiresAuthentication)
            {
                unauthenticatedMenus.Add(menu);
            }
        }

        /// <summary>
        /// Removes the page from both lists; a page that is not registered is ignored.
        /// </summary>
        public void RemoveUiPage(UiPage menu)
        {
            if (menu == null)
            {
                throw new ArgumentNullException(nameof(menu));
            }

            menus.Remove(menu);
            unauthenticatedMenus.Remove(menu);
        }

        #endregion

        #region IModuleBase Members

        /// <summary>
        /// Serves the request as unauthenticated, so UiPage.Resolve answers Unauthorized for pages
        /// that require authentication, and for every page once the server has users.
        /// </summary>
        public void Initialize(HttpContext context)
        {
            Initialize(context, false);
        }

        #endregion

        /// <summary>
        /// The listed prefixes never need authentication; for any other URL, authentication is
        /// needed only when the server has users.
        /// </summary>
        public bool RequiresAuthentication(HttpServer server, string url)
        {
            for (var i = 0; i < unauthenticatedUrlPrefixes.Length; i++)
            {
                if (url.StartsWith(unauthenticatedUrlPrefixes[i], StringComparison.Ordinal))
                {
                    return false;
                }
            }

            return server.HasUsers;
        }

        public void Handle(HttpContext context)
        {
            Initialize(context, true);
        }

        /// <summary>
        /// The body is htmlBody, or the title when htmlBody is null, followed by the title with the
        /// numeric code (404 for NotFound), the HTML-encoded request path, the current UTC time and
        /// Version. With withHeaders set, this body is wrapped by HtmlPage under an indent;
        /// otherwise it is returned raw.
        /// </summary>
        public static HtmlUiPage GetErrorPage(HttpContext request, HttpStatusCode status, string htmlBody, bool withHeaders = true)
        {
            // The title is derived from the enum name using a pattern and replacement taken from
            // StringTable.
            var title = Regex.Replace(status.ToString(), StringTable.Get(174443), StringTable.Get(174472));
            var detail = StringTable.Get(174483) + Environment.NewLine +
                         (htmlBody ?? title) + @"<hr/>" + Environment.NewLine +
                         string.Format(@"<i>{0} {1}</i>", title, (int)status) + Environment.NewLine +
                         StringTable.Get(174614) + WebUtility.HtmlEncode(request.Request.Url.AbsolutePath) + StringTable.Get(174647) + Environment.NewLine +
                         string.Format(StringTable.Get(174664), DateTime.UtcNow) + Environment.NewLine +
                         StringTable.Get(174727) + Version + StringTable.Get(174758) + Environment.NewLine +
                         StringTable.Get(174767);
            if (withHeaders)
            {
                var htmlPage = new HtmlPage
                {
                    HtmlHeader = "", Html = detail
                };
                htmlPage.PushIndent(StringTable.Get(174784));

                // The title is empty and the status travels as HttpResponseCode for the caller to
                // apply.
                return new HtmlUiPage("", htmlPage.Generate(), status);
            }

            return new HtmlUiPage("", detail, status);
        }

        private void Initialize(HttpContext context, bool isAuthenticated)
        {
            // Strips the module key, so "/patterns/core" becomes "/core"; a RawUrl shorter than
            // the key throws.
            var rawUrl = context.Request.RawUrl.Substring(Key.Length);
            if (rawUrl == "/icon")
            {
                var faviconPage = new FaviconPage();
                context.SendAndClose(faviconPage.Generate(), "image/vnd.microsoft.icon");
                return;
            }

            // These URLs bypass the page lookup, the header and the menu.
            if (rawUrl.StartsWith("/patterns/show_file_wav", StringComparison.Ordinal) || rawUrl.StartsWith("/patterns/get_patterns_as_list", StringComparison.Ordinal) || rawUrl.StartsWith("/patterns/validate_pattern", StringComparison.Ordinal)
            )
            {
                ResolveContent(context, rawUrl);
                return;
            }

            var headerPage = new HeaderPage(platformFeatures);

            UiPage contentToInclude = null;
            Action afterSendAction = null;
            var hasUsers = context.Server.HasUsers;

            // An empty rest becomes "/" so that the root page, the one with an empty Uri, can
            // match.
            if (string.IsNullOrEmpty(rawUrl))
            {
                rawUrl = "/";
            }

            for (var i = 0; i < menus.Count; i++)
            {
                var menu = menus[i];
                // Matching is a plain prefix test, so a page with Uri "back" would also catch
                // "/backup"; the first page in registration order that yields a non-null result
                // wins.
                if (rawUrl.Length <= 1 && menu.Uri.Length == 0 ||
                    rawUrl.Length > 1 && menu.Uri.Length > 0 && rawUrl.StartsWith("/" + menu.Uri, StringComparison.Ordinal))
                {
                    // This is set even when Resolve returns null, in which case the loop goes on
                    // and a later match replaces it.
                    contentToInclude = menu;
                    var pageResult = menu.Resolve(context, rawUrl, isAuthenticated, hasUsers);

                    if (pageResult != null)
                    {
                        if (pageResult is HtmlUiPage page)
                        {
                            headerPage.Content = page.HtmlCode;
                            context.Response.StatusCode = (int)page.HttpResponseCode;
                            afterSendAction = page.PostSendAction;
                            break;
                        }

                        // A ResultsPage means the response was already handled, so the menu, the
                        // header and any after-send action are skipped.
                        if (pageResult is ResultsPage)
                        {
                            return;
                        }

                        // Any other result type stops the search but leaves the header content and
                        // status untouched.
                        break;
                    }
                }
            }

            var page2 = new MenuPage(contentToInclude);
            page2.PushIndent(StringTable.Get(174888));
            // Servers with users list every page; without users, only pages that need no
            // authentication are listed.
            page2.Menus = hasUsers ? menus : unauthenticatedMenus;
            headerPage.MenuHtml = page2.Generate();

            if (contentToInclude != null)
            {
                headerPage.TitleAddendum += @" - " + contentToInclude.Title;
            }
            else
            {
                // No page matched, so a 404 body is shown inside the normal header and menu.
                var errorPage = GetErrorPage(context, HttpStatusCode.NotFound, @"The requested page was not found (404).", true);
                headerPage.Content = errorPage.HtmlCode;
                context.Response.StatusCode = (int)errorPage.HttpResponseCode;
            }

            context.SendAndClose(headerPage.Generate(), "text/html");

            // The action runs only after SendAndClose, so its work cannot change or delay the
            // response already sent.
            afterSendAction?.Invoke();
        }

        /// <summary>
        /// Builds a manifest resource name from the URL by replacing text via StringTable and
        /// turning "/" into a separator. A missing resource and any exception both end in 404.
        /// Requests other than GET receive the headers and the length but no body, and a failed
        /// copy is logged while the response is still closed.
        /// </summary>
        private static void ResolveContent(HttpContext context, string rawUrl)
        {
            try
            {
                var resource = string.Format(@"Torverex.Base.Resources{0}", rawUrl.Replace(StringTable.Get(175120), StringTable.Get(7587)).Replace(@"/", StringTable.Get(7587)));
                var assembly = System.Reflection.Assembly.GetExecutingAssembly();
                using (var stream = assembly.GetManifestResourceStream(resource))
                {
                    if (stream == null)
                    {
                        context.CloseWithHttpError(HttpStatusCode.NotFound, "Not Found.");
                    }
                    else
                    {
                        // The length and type are set before the method check, so a request
                        // without a body still gets correct headers.
                        context.Response.ContentLength = stream.Length;
                        context.Response.ContentType = MimeTypeUtility.GetMimeType(rawUrl);
                        if (HttpMethod.Get == context.Request.HttpMethod)
                        {
                            try
                            {
                                stream.CopyTo(context.Response.OutputStream);
                            }
                            catch (Exception ex)
                            {
                                context.Server.Log.Error(@"Failed to copy the stream into the response.", ex);
                            }
                        }

                        context.Response.Close();
                    }
                }
            }
            catch (Exception)
            {
                context.CloseWithHttpError(HttpStatusCode.NotFound, "Not Found.");
            }
        }
    }
}
