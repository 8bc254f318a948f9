/*
 * One admin menu: a title, a Uri prefix, an authentication flag and an ordered list of QLK modules
 * with no duplicates. Its request method checks authentication and reads a POST form once if a
 * module asks for it. It then calls every module in order and merges their page results and
 * post-send actions into a single AdminPageResult.
 */
namespace A
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Collections.Specialized;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Net;
    using System.Text;

    using Torverex.Base.Utils;
    using Torverex.Contracts.Internal;

    using SympholightCore.Http.Core;

    internal sealed class VLK
    {
        private readonly List<QLK> modules;

        private readonly string title;

        private readonly string uri;

        private readonly bool requiresAuthentication;

        /// <summary>
        /// Read-only view over the live list, so changes made by E and M show through Modules
        /// without copying.
        /// </summary>
        private readonly IReadOnlyList<QLK> readOnlyModules;

        public VLK(string title, string uri, bool requiresAuthentication = true)
        {
            this.title = title;
            this.uri = uri;
            this.requiresAuthentication = requiresAuthentication;

            this.modules = new List<QLK>();
            this.readOnlyModules = new ReadOnlyCollection<QLK>(this.modules);
        }

        public string Title => this.title;

        public string Uri => this.uri;

        public bool RequiresAuthentication => this.requiresAuthentication;

        public IReadOnlyList<QLK> Modules => this.readOnlyModules;

        /// <summary>
        /// Appends unless an equal module is already present, so duplicates are ignored; list order
        /// is the order modules render in.
        /// </summary>
        public void E(QLK module)
        {
            if (!this.modules.Contains(module))
            {
                this.modules.Add(module);
            }
        }

        public void M(QLK module)
        {
            this.modules.Remove(module);
        }

        /// <summary>
        /// requiresAuthentication comes from the caller; WLK passes whether the server has users.
        /// </summary>
        public AdminModuleResult E(HttpContext context, string url, bool isAuthenticated, bool requiresAuthentication)
        {
            List<Action> postSendActionsList = new List<Action>();

            // Strips one leading character plus this menu's Uri: a Uri of length 6 on a url of
            // length 9 leaves the last 2 characters. A url shorter than Uri.Length + 1 throws
            // ArgumentOutOfRangeException.
            url = url.Substring(this.Uri.Length + 1);
            string text = string.Empty;
            string popupHtmlCode = null;

            // Either this menu or the caller can demand authentication; which 401 message is used
            // depends on whether a certain request header is present.
            if ((this.RequiresAuthentication || requiresAuthentication) && !isAuthenticated)
            {
                var hasHeader = context.Request.Headers.AllKeys.Contains(UPJ.E(139859));
                return A.WLK.M(context, HttpStatusCode.Unauthorized, hasHeader ? UPJ.E(175496) : UPJ.E(175409));
            }

            if (this.modules.Count == 0)
            {
                return A.WLK.M(context, HttpStatusCode.InternalServerError, UPJ.E(175642));
            }

            HttpStatusCode? httpStatusCode = null;
            NameValueCollection nameValueCollection = null;
            // Only POSTs whose url avoids two case-insensitive patterns qualify. Disposing the
            // StreamReader also disposes the request stream, so the body is read once, at the
            // first module with E set, and the same parsed collection goes to every module;
            // otherwise modules get null.
            if (context.Request.HttpMethod == HttpMethod.Post
                && !url.ToLowerInvariant().Contains(UPJ.E(175737))
                && !url.EndsWith(UPJ.E(175760), true, CultureInfo.InvariantCulture))
            {
                for (int i = 0; i < this.modules.Count; i++)
                {
                    if (this.modules[i].E)
                    {
                        string body;
                        using (var stream = new StreamReader(context.Request.InputStream, Encoding.UTF8))
                        {
                            body = stream.ReadToEnd();
                            nameValueCollection = System.Web.HttpUtility.ParseQueryString(body);
                        }

                        break;
                    }
                }
            }

            // Every module is asked in list order with the same trimmed url, so several can add
            // sections to one page.
            for (int i = 0; i < this.modules.Count; i++)
            {
                QLK module = this.modules[i];
                AdminModuleResult[] array = module.M(context, this, url, requiresAuthentication, nameValueCollection);
                if (array != null)
                {
                    for (int j = 0; j < array.Length; j++)
                    {
                        // A AdminHandledResult from any module ends handling right away, and sections collected
                        // so far are dropped.
                        if (array[j] is AdminHandledResult)
                        {
                            return (AdminHandledResult)array[j];
                        }

                        if (array[j] is AdminPageResult htmlResult)
                        {
                            // Each page result becomes a section titled with the module's title,
                            // and sections are concatenated in module order.
                            SMJ section = new SMJ { byh = htmlResult.Title, M = htmlResult.HtmlCode };
                            section.F(UPJ.E(174784));
                            text += section.E();

                            // Only the last non-empty popup is kept.
                            if (!string.IsNullOrEmpty(htmlResult.PopupHtmlCode))
                            {
                                popupHtmlCode = htmlResult.PopupHtmlCode;
                            }
                            
                            // The last page result's status wins: a 200 section followed by a 400
                            // section gives 400.
                            httpStatusCode = htmlResult.HttpResponseCode;

                            if (htmlResult.PostSendAction != null)
                            {
                                postSendActionsList.Add(htmlResult.PostSendAction);
                            }
                        }
                    }
                }
            }

            Action postSendAction = null;

            if (postSendActionsList.Count > 0)
            {
                // Runs the collected actions in the order their results arrived; stays null when
                // there are none.
                postSendAction = () =>
                {
                    for (int i = 0; i < postSendActionsList.Count; i++)
                    {
                        postSendActionsList[i]();
                    }
                };
            }

            if (!httpStatusCode.HasValue)
            {
                // Reached when no module returned a page result, even though the menu's Uri
                // matched.
                return A.WLK.M(context, HttpStatusCode.NotFound, UPJ.E(175795));
            }

            return new AdminPageResult(this.Title, text, popupHtmlCode, httpStatusCode.Value, postSendAction);
        }
    }
}
