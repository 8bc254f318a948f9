/*
 * Routes admin HTTP requests. It keeps the registered menus, decides which urls need
 * authentication, serves one fixed url and embedded resources directly, and otherwise lets a
 * matching menu render a page that gets navigation and a title before it is sent. E treats the
 * request as unauthenticated and Handle as authenticated. The static M builds the error pages used
 * here and by VLK.
 */
namespace A
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Net;
    using System.Reflection;

    using Torverex.Base.Utils;
    using Torverex.Base.Utils.CustomAttributes;
    using Torverex.Contracts.Internal;

    using SympholightCore.Http.Core;

    internal class WLK : IHttpRequestHandler, KJJ
    {
        public static string bmu;

        /// <summary>
        /// This assembly's version combined with the service release number from its custom
        /// attribute; indexing [0] throws if the attribute is absent. It appears in every error
        /// page.
        /// </summary>
        public static readonly string U =
            Assembly.GetExecutingAssembly().GetName().Version.ToVersionString(
                ((ApplicationServiceReleaseVersionNumberAttribute)Assembly.GetExecutingAssembly().GetCustomAttributes(
                    typeof(ApplicationServiceReleaseVersionNumberAttribute),
                    false)[0]).ServiceReleaseNumber);

        private readonly IPlatformFeatures platformFeatures;

        private static string storedText1;

        private static string storedText2;

        private static string storedText3;

        /// <summary>
        /// Shared one-element array holding the handled marker; a module returning it makes VLK
        /// stop and pass the marker up, and WLK then sends nothing.
        /// </summary>
        public static readonly AdminModuleResult[] bmy = new AdminModuleResult[] { new AdminHandledResult() };

        /// <summary>
        /// Urls starting with any of these, compared ordinally, never require authentication.
        /// </summary>
        private static readonly string[] publicUrlPrefixes =
                                         new[]
                                             {
                                                 UPJ.E(175307), UPJ.E(175340),
                                                 UPJ.E(175363), UPJ.E(175384)
                                             };

        private readonly List<VLK> menus;

        /// <summary>
        /// Menus whose RequiresAuthentication is false; navigation shows only these when the server
        /// has no users. M and K keep this list in step with menus.
        /// </summary>
        private readonly List<VLK> publicMenus;

        private readonly ReadOnlyCollection<VLK> readOnlyMenus;

        public WLK(IPlatformFeatures platformFeatures)
        {
            this.platformFeatures = platformFeatures;

            this.menus = new List<VLK>();
            this.publicMenus = new List<VLK>();
            this.readOnlyMenus = this.menus.AsReadOnly();
        }

        public string Key => UPJ.E(174352);

        public ReadOnlyCollection<VLK> Menus => this.readOnlyMenus;

        /// <summary>
        /// A null menu throws ArgumentNullException and one already registered throws
        /// ArgumentException. Registration order matters, since HandleRequest tries menus in list
        /// order.
        /// </summary>
        public void M(VLK menu)
        {
            if (menu == null)
            {
                throw new ArgumentNullException(UPJ.E(174367));
            }

            if (this.menus.Contains(menu))
            {
                throw new ArgumentException(UPJ.E(174376));
            }

            this.menus.Add(menu);
            if (!menu.RequiresAuthentication)
            {
                this.publicMenus.Add(menu);
            }
        }

        /// <summary>
        /// Removes the menu from both lists; an unregistered menu is ignored, but null still
        /// throws.
        /// </summary>
        public void K(VLK menu)
        {
            if (menu == null)
            {
                throw new ArgumentNullException(UPJ.E(174367));
            }

            this.menus.Remove(menu);
            this.publicMenus.Remove(menu);
        }

        public void E(HttpContext context)
        {
            this.HandleRequest(context, false);
        }

        /// <summary>
        /// Public prefixes are always open; any other url needs authentication only when the server
        /// has users.
        /// </summary>
        public bool RequiresAuthentication(HttpServer server, string url)
        {
			for (int i = 0; i < publicUrlPrefixes.Length; i++)
			{
				if (url.StartsWith(publicUrlPrefixes[i], StringComparison.Ordinal))
				{
					return false;
				}
			}

            return server.HasUsers;
        }

        public void Handle(HttpContext context)
        {
            this.HandleRequest(context, true);
        }

        /// <summary>
        /// The page uses the message, or the status text when message is null, plus the numeric
        /// code (404 for NotFound), the request path, the current UTC time and U. asSection wraps
        /// it in a section like module output.
        /// </summary>
        public static AdminPageResult M(HttpContext context, HttpStatusCode statusCode, string message, bool asSection = true)
        {
            var statusText = System.Text.RegularExpressions.Regex.Replace(statusCode.ToString(), UPJ.E(174443), UPJ.E(174472));
            var html = UPJ.E(174483) + Environment.NewLine + (message ?? statusText) + UPJ.E(174526) + Environment.NewLine
                      + string.Format(UPJ.E(174543), (object)statusText, (int)statusCode) + Environment.NewLine + UPJ.E(174614)
                      + context.Request.Url.AbsolutePath + UPJ.E(174647) + Environment.NewLine
                      + string.Format(UPJ.E(174664), (object)DateTime.UtcNow) + Environment.NewLine + UPJ.E(174727)
                      + U + UPJ.E(174758) + Environment.NewLine + UPJ.E(174767);

            if (asSection)
            {
                SMJ section = new SMJ { byh = UPJ.E(84974), M = html };
                section.F(UPJ.E(174784));

                return new AdminPageResult(UPJ.E(84974), section.E(), statusCode, null);
            }

            return new AdminPageResult(UPJ.E(84974), html, statusCode, null);
        }

        private void HandleRequest(HttpContext context, bool isAuthenticated)
        {
            // Expects the raw url to begin with Key. It drops Key.Length - 1 characters, so a Key
            // of length 7 drops 6 and Key's final character starts uri.
            var uri = context.Request.RawUrl.Substring(this.Key.Length - 1);
            // This exact uri gets generated content with a fixed content type, answered before
            // resources or menus.
            if (uri == UPJ.E(174793))
            {
                DMJ content = new DMJ();
                context.SendAndClose(content.E(), UPJ.E(174814));

                return;
            }

            if (uri.StartsWith(UPJ.E(174861), StringComparison.Ordinal)
                || uri.StartsWith(UPJ.E(174870), StringComparison.Ordinal)
                || uri.StartsWith(UPJ.E(174877), StringComparison.Ordinal))
            {
                SendResource(context, uri);

                return;
            }

            QEJ page = new QEJ(this.platformFeatures);

            VLK activeMenu = null;
            Action action = null;

            bool hasUsers = context.Server.HasUsers;
            // An empty uri is replaced by the fixed string that prefixes each menu Uri in the
            // matching below.
            if (string.IsNullOrEmpty(uri))
            {
                uri = UPJ.E(140397);
            }

            for (var i = 0; i < this.menus.Count; i++)
            {
                var item = this.menus[i];
                // A menu with an empty Uri matches only a uri of at most one character. Other
                // menus match by ordinal StartsWith, so a menu whose Uri prefixes another's also
                // catches that menu's urls, and list order decides.
                if ((uri.Length <= 1 && item.Uri.Length == 0) || uri.Length > 1 && item.Uri.Length > 0
                                                               && uri.StartsWith(
                                                                   UPJ.E(140397) + item.Uri,
                                                                   StringComparison.Ordinal))
                {
                    activeMenu = item;

                    // Passing hasUsers means that once users exist, every menu demands
                    // authentication, even public ones.
                    AdminModuleResult result = item.E(context, uri, isAuthenticated, hasUsers);
                    // A null result leaves this menu active but keeps searching, so a later match
                    // can replace it.
                    if (result != null)
                    {
                        if (result is AdminPageResult htmlResult)
                        {
                            page.P = htmlResult.HtmlCode;
                            context.Response.StatusCode = (int)htmlResult.HttpResponseCode;
                            action = htmlResult.PostSendAction;
                            break;
                        }

                        // A AdminHandledResult result means the menu already wrote the response, so nothing more
                        // is sent here. Any other non-HTML result stops the search and still
                        // renders the page.
                        if (!(result is AdminHandledResult))
                        {
                            break;
                        }

                        // Returns before navigation is built, so no page is sent and no post-send
                        // action runs here.
                        return;
                    }
                }
            }
            
            GBK navigation = new GBK(activeMenu);
            navigation.F(UPJ.E(174888));
            // Lists all menus once users exist, otherwise only the public ones.
            navigation.brr = hasUsers ? this.menus : this.publicMenus;
            page.D = navigation.E();

            if (activeMenu != null)
            {
                page.F = page.F + UPJ.E(141607) + activeMenu.Title;
            }
            else
            {
                // No menu matched, so the body becomes a 404 section while navigation is still
                // shown.
                var notFound = M(context, HttpStatusCode.NotFound, UPJ.E(174899));
                page.P = notFound.HtmlCode;
                context.Response.StatusCode = (int)notFound.HttpResponseCode;
            }

            // The action runs only after SendAndClose, so nothing it does can change the response
            // already sent.
            context.SendAndClose(page.E(), UPJ.E(175000));
            if (action != null)
            {
                action();
            }
        }

        private static void SendResource(HttpContext context, string path)
        {
            try
            {
                // The resource name is a fixed prefix plus the path with two strings replaced by a
                // third. A missing resource or any exception outside the copy yields 404.
                string resourceName = UPJ.E(175049) + path.Replace(UPJ.E(175120), UPJ.E(7587)).Replace(UPJ.E(140397), UPJ.E(7587));
                var executingAssembly = Assembly.GetExecutingAssembly();
                using (var stream = executingAssembly.GetManifestResourceStream(resourceName))
                {
                    if (stream != null)
                    {
                        // Length and MIME type are set for every method, but the body is copied
                        // only for GET.
                        context.Response.ContentLength = stream.Length;
                        context.Response.ContentType = MimeTypeUtility.GetMimeType(path);
                        if (HttpMethod.Get == context.Request.HttpMethod)
                        {
                            try
                            {
								// Copies in 81920-byte chunks. A failure mid-copy is logged and
								// the response is still closed, so the client can receive a
								// truncated body.
								byte[] buffer = new byte[81920];
								int read;
								while ((read = stream.Read(buffer, 0, buffer.Length)) != 0)
								{
									context.Response.OutputStream.Write(buffer, 0, read);
								}
							}
                            catch (Exception ex)
                            {
                                context.Server.Log.Error(UPJ.E(175123), ex);
                            }
                        }

                        context.Response.Close();
                    }
                    else
                    {
                        context.CloseWithHttpError(HttpStatusCode.NotFound, UPJ.E(175202));
                    }
                }
            }
            catch (Exception)
            {
                context.CloseWithHttpError(HttpStatusCode.NotFound, UPJ.E(175202));
            }
        }
    }
}
