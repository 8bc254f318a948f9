/*
 * Represents one menu entry, with an ordered list of UiModule instances that together produce a
 * single page result. PatternUserInterfaceModule calls Resolve after matching the page's Uri.
 * Resolve checks authentication, reads a POST form body once, asks each module in turn,
 * concatenates their HTML sections and merges their post-send actions into one action.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using SympholightCore.Http.Core;
using SympholightCore.Http.Modules.UserInterface.Pages;

namespace SympholightCore.Http.Modules.UserInterface
{
    internal sealed class UiPage
    {
        private readonly List<UiModule> modules;
        private readonly string title;
        private readonly string uri;
        private readonly bool requiresAuthentication;
        private readonly IReadOnlyList<UiModule> publicModules;

        /// <summary>
        /// An empty uri makes this the page that PatternUserInterfaceModule serves for the root
        /// URL.
        /// </summary>
        public UiPage(string title, string uri, bool requiresAuthentication = true)
        {
            this.title = title;
            this.uri = uri;
            this.requiresAuthentication = requiresAuthentication;
            modules = [];
            // create a collection with read-only pages
            publicModules = new System.Collections.ObjectModel.ReadOnlyCollection<UiModule>(modules);
        }

        public string Title => title;

        public string Uri => uri;

        public bool RequiresAuthentication => requiresAuthentication;

        public IReadOnlyList<UiModule> Modules => publicModules;

        /// <summary>
        /// Duplicates are ignored silently, and the order in which modules are added is the order
        /// Resolve consults them.
        /// </summary>
        public void AddModule(UiModule module)
        {
            if (!modules.Contains(module))
            {
                modules.Add(module);
            }
        }

        public void RemoveModule(UiModule module)
        {
            modules.Remove(module);
        }

        /// <summary>
        /// The page key is stripped first, so "/core/save" with Uri "core" becomes "/save", and "/"
        /// for the root page becomes "".
        /// </summary>
        public UiPageResult Resolve(HttpContext context, string rawUrl, bool isAuthenticated, bool hasUsers)
        {
            //  Stript page key from raw url.
            rawUrl = rawUrl.Substring(Uri.Length + 1);
            var resultHtml = string.Empty;
            string popupHtml = null;
            // Authentication is required when the page demands it or the server has users. The
            // message shown depends on whether an Authorization header was sent.
            if ((RequiresAuthentication || hasUsers) && !isAuthenticated)
            {
                return PatternUserInterfaceModule.GetErrorPage(context, HttpStatusCode.Unauthorized, context.Request.Headers.AllKeys.Contains("Authorization") ? "You are not authorized with the required rights." : "You are not authenticated yet. Please use the ID provided on the device you got from your technician.", true);
            }

            // A page with no modules always answers 500.
            if (modules.Count == 0)
            {
                return PatternUserInterfaceModule.GetErrorPage(context, HttpStatusCode.InternalServerError, @"No content module is available. The server is misconfigured.", true);
            }

            HttpStatusCode? responseCode = null;
            var postSendActions = new List<Action>();

            //  If this is a post request, read the post body (decode it).
            System.Collections.Specialized.NameValueCollection formVariables = null;
            // The body is read only for POST requests outside the get_patterns_as_list and
            // validate_pattern URLs; otherwise formVariables stays null for every module.
            if (context.Request.HttpMethod == HttpMethod.Post && !rawUrl.ToLowerInvariant().Contains("get_patterns_as_list") && !rawUrl.EndsWith("validate_pattern", ignoreCase: true, System.Globalization.CultureInfo.InvariantCulture))
            {
                for (var i = 0; i < modules.Count; i++)
                {
                    var module = modules[i];
                    if (module.IsPostModule)
                    {
                        using (var reader = new System.IO.StreamReader(context.Request.InputStream, System.Text.Encoding.UTF8))
                        {
                            var requestBody = reader.ReadToEnd();
                            formVariables = System.Web.HttpUtility.ParseQueryString(requestBody);
                        }

                        // The input stream can be read only once, so one parse serves all modules.
                        break;
                    }
                }
            }

            // Every module is consulted in order, and a ResultsPage from any of them is returned
            // at once, discarding the HTML gathered so far.
            for (var i = 0; i < modules.Count; i++)
            {
                var module = modules[i];
                var pageContents = module.Resolve(context, this, rawUrl, hasUsers, formVariables);
                if (pageContents != null)
                {
                    for (var j = 0; j < pageContents.Length; j++)
                    {
                        if (pageContents[j] is ResultsPage)
                        {
                            return (ResultsPage)pageContents[j];
                        }

                        if (pageContents[j] is HtmlUiPage)
                        {
                            // Each HtmlUiPage is wrapped with its own Title as the section header
                            // and appended in module order.
                            var htmlPageContent = new HtmlPage
                            {
                                HtmlHeader = ((HtmlUiPage)pageContents[j]).Title,
                                Html = ((HtmlUiPage)pageContents[j]).HtmlCode
                            };
                            htmlPageContent.PushIndent(StringTable.Get(174784));
                            resultHtml += htmlPageContent.Generate();

                            // A later non-empty popup replaces an earlier one, while empty popups
                            // leave it unchanged.
                            if (!string.IsNullOrEmpty(((HtmlUiPage)pageContents[j]).PopupHtmlCode))
                            {
                                popupHtml = ((HtmlUiPage)pageContents[j]).PopupHtmlCode;
                            }

                            // The last HtmlUiPage's status wins: if module A returns OK and module
                            // B returns BadRequest, the response is BadRequest.
                            responseCode =
                                ((HtmlUiPage)pageContents[j]).HttpResponseCode;

                            // Register post-send action
                            if (((HtmlUiPage)pageContents[j]).PostSendAction != null)
                            {
                                postSendActions.Add(((HtmlUiPage)pageContents[j]).PostSendAction);
                            }
                        }
                    }
                }
            }

            Action postSendAction = null;
            if (postSendActions.Count > 0)
            {
                // The combined action runs the collected actions in order. It stays null when
                // there are none, so the caller can skip it.
                postSendAction = () =>
                {
                    for (var i = 0; i < postSendActions.Count; i++)
                    {
                        postSendActions[i]();
                    }
                };
            }

            // If no module produced an HtmlUiPage, the response code stays null and the result is
            // a 404 error page.
            return responseCode == null
                    ? PatternUserInterfaceModule.GetErrorPage(context, HttpStatusCode.NotFound, @"Not Found", true)
                    : new HtmlUiPage(Title, resultHtml, popupHtml, (HttpStatusCode)responseCode,
                        postSendAction);
        }
    }
}
