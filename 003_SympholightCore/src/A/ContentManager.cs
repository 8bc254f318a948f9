namespace A {
	using System;
	using System.Collections.Generic;
	using System.Collections.ObjectModel;
	using System.IO;
	using System.Net;
	using System.Reflection;
	using System.Text.RegularExpressions;

	using Torverex.Base.Utils;
	using Torverex.Base.Utils.CustomAttributes;
	using Torverex.Contracts.Internal;

	using SympholightCore.Http.Core;

	/// <summary>
	///   Content manager for content pages.
	///   Including themes, images, js, css
	/// </summary>
	internal class ContentManager : SympholightCore.Http.Core.IHttpRequestHandler, IUnauthenticatedRequestHandler {
		/// <summary>
		/// Root folder of the UI on disk; it is public, static and mutable, and nothing in this
		/// class sets or reads it.
		/// </summary>
		public static string UiPath;
		private readonly IPlatformFeatures platformFeatures;
		private readonly List<Menu> menus;
		private readonly List<Menu> anonymousMenus;
		private readonly ReadOnlyCollection<Menu> readOnlyMenus;

		/// <summary>The version string of this assembly.</summary>
		public static readonly string VersionString = Assembly.GetExecutingAssembly().GetName().Version
				.ToVersionString(((ApplicationServiceReleaseVersionNumberAttribute)Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(ApplicationServiceReleaseVersionNumberAttribute), false)[0]).ServiceReleaseNumber);

		public static readonly MenuResult[] HandledResults = new MenuResult[] { new HandledResult() };

		private static readonly string[] anonymousUrls = new[] {
			"/ui/scripts/app.ports.json.js" ,
			"/ui/Content/grid.css",
			"/ui/Scripts/knockout-sortable.css",
			"/ui/Scripts/knockout-sortable.js"
		};

		/// <summary>Initializes a new instance of the <see cref="ContentManager" /> class.</summary>
		/// <param name="platformFeatures">Platform features of the current assembly.</param>
		public ContentManager(IPlatformFeatures platformFeatures) {
			this.platformFeatures = platformFeatures;
			menus = new List<Menu>();
			anonymousMenus = new List<Menu>();
			// The read-only view wraps the live list, so menus added or removed later show through
			// Menus without building a new wrapper.
			readOnlyMenus = menus.AsReadOnly();
		}

		/// <summary>Gets the key identifying the relative uri to handle with this request handler.</summary>
		/// <value>The key.</value>
		public string Key {
			get { return "/ui/"; }
		}

		/// <summary>
		///   Gets the menus that are added to the request handler.
		/// </summary>
		/// <value>The menus.</value>
		public ReadOnlyCollection<Menu> Menus {
			get { return readOnlyMenus; }
		}

		/// <summary>
		///   Adds a menu to the list of menus.
		/// </summary>
		/// <param name="menu">The menu to add.</param>
		public void AddMenu(Menu menu) {
			if (menu == null) {
				throw new ArgumentNullException("menu");
			}

			// Duplicates are rejected so one menu is never matched, or listed in the navigation,
			// twice.
			if (menus.Contains(menu)) {
				throw new ArgumentException("The menu has already been added.");
			}

			menus.Add(menu);
			// A menu without authentication is also tracked separately; that list is the
			// navigation shown while the server has no users.
			if (!menu.RequiresAuthentication) {
				anonymousMenus.Add(menu);
			}
		}

		/// <summary>
		///   Removes a menu in the list of menus.
		/// </summary>
		/// <param name="menu">The menu to remove.</param>
		public void RemoveMenu(Menu menu) {
			if (menu == null) {
				throw new ArgumentNullException("menu");
			}

			// Removing a menu absent from either list does nothing, so it is fine to call for
			// menus that require authentication.
			menus.Remove(menu);
			anonymousMenus.Remove(menu);
		}

		/// <summary>
		///   Delegates the request to the module based on the rest of the URL.
		/// </summary>
		/// <param name="context">The request context.</param>
		public void HandleUnauthenticated(HttpContext context) { this.HandleRequest(context, false); }

		/// <summary>
		///   Determines whether the request requires authentication.
		/// </summary>
		/// <param name="server">The http server.</param>
		/// <param name="url">The relative URL.</param>
		/// <returns>
		///   <c>true</c> if authorization is required; otherwise, <c>false</c>.
		/// </returns>
		public bool RequiresAuthentication(HttpServer server, string url) {
			// Matched by ordinal prefix, so these few script and style files load without login
			// even with query strings appended.
			for (int i = 0; i < anonymousUrls.Length; i++) {
				if (url.StartsWith(anonymousUrls[i], StringComparison.Ordinal)) {
					return false;
				}
			}

			// With no users configured, nothing under the UI key asks for login.
			return server.HasUsers;
		}

		/// <summary>
		///   Sends data to the http client based on the request made.
		/// </summary>
		/// <param name="context">The request context.</param>
		public void Handle(HttpContext context) { this.HandleRequest(context, true); }

		public static PageResult CreateErrorPage(HttpContext context, HttpStatusCode statusCode, string message, bool wrapInShell = true) {
			// Splits the enum name at each lower-to-upper case change, e.g. NotFound becomes "Not
			// Found" and InternalServerError becomes "Internal Server Error".
			string statusText = Regex.Replace(statusCode.ToString(), @"([a-z])([A-Z])", "$1 $2");

			string html = EHC.H(175932) + Environment.NewLine +
					 (message ?? statusText) + EHC.H(175975) + Environment.NewLine +
					 string.Format(EHC.H(175992), statusText, (int)statusCode) + Environment.NewLine +
					 EHC.H(176063) + System.Web.HttpUtility.HtmlEncode(context.Request.Url.AbsolutePath) + EHC.H(176096) + Environment.NewLine +
					 string.Format(EHC.H(176113), DateTime.UtcNow) + Environment.NewLine +
					 EHC.H(176176) + ContentManager.VersionString + EHC.H(176207) + Environment.NewLine +
					 EHC.H(176216);
			// Without the shell the bare markup is returned, for callers that wrap it themselves.
			if (wrapInShell) {
				SectionShellTemplate shell = new SectionShellTemplate() { Heading = EHC.H(108026), Content = html };
				shell.Q(EHC.H(176233));
				return new PageResult(EHC.H(108026), shell.TransformText(), statusCode, null);
			}

			return new PageResult(EHC.H(108026), html, statusCode, null);
		}

		private void HandleRequest(HttpContext context, bool authenticated) {
			// Keeps the slash that closes the key, so "/ui/setup" becomes "/setup" and "/ui/"
			// becomes "/".
			string url = context.Request.RawUrl.Substring(Key.Length - 1);

			if (url == EHC.H(176242)) {
				IndexRedirectTemplate page = new IndexRedirectTemplate();
				context.SendAndClose(page.TransformText(), EHC.H(176263));
				return;
			}

			// Embedded resources are sent on their own and never wrapped in the layout or sent to
			// menus.
			if (url.StartsWith(EHC.H(176310), StringComparison.Ordinal) || url.StartsWith(EHC.H(176319), StringComparison.Ordinal) || url.StartsWith(EHC.H(176326), StringComparison.Ordinal)) {
				SendResource(context, url);
				return;
			}

			PageLayoutTemplate layout = new PageLayoutTemplate(platformFeatures);
			Menu currentMenu = null;
			Action postSendAction = null;
			bool hasUsers = context.Server.HasUsers;

			// A request for "/ui" with no trailing slash leaves an empty string and is handled as
			// the root.
			if (string.IsNullOrEmpty(url)) {
				url = "/";
			}

			for (int i = 0; i < menus.Count; i++) {
				Menu menu = menus[i];
				// A menu with an empty Uri matches only the root; every other menu matches by
				// ordinal prefix "/" + Uri. The first match in insertion order wins, so add order
				// decides overlaps.
				if ((url.Length <= 1 && menu.Uri.Length == 0) || (url.Length > 1 && menu.Uri.Length > 0 && url.StartsWith("/" + menu.Uri, StringComparison.Ordinal))) {
					currentMenu = menu;

					MenuResult result = menu.Handle(context, url, authenticated, hasUsers);

					if (result != null) {
						PageResult page = result as PageResult;
						HandledResult handled = result as HandledResult;

						if (page != null) {
							layout.Content = page.HtmlCode;
							context.Response.StatusCode = (int)page.HttpResponseCode;
							postSendAction = page.PostSendAction;
							break;
						}

						// The module has already written and closed the response itself, so no
						// layout may be sent.
						if (handled != null) {
							return;
						}

						// A result that is neither kind stops the search but leaves the page body
						// empty.
						break;
					}
				}
			}

			NavigationTemplate navigation = new NavigationTemplate(currentMenu);
			navigation.Q(EHC.H(176337));
			// While users exist every menu is listed; otherwise only the menus that allow
			// anonymous access.
			navigation.Menus = hasUsers ? menus : anonymousMenus;
			layout.Navigation = navigation.H();

			if (currentMenu != null) {
				layout.Title += @" - " + currentMenu.Title;
			}
			else {
				// No menu matched the URL, so a 404 page is rendered inside the normal layout.
				PageResult errorPage = CreateErrorPage(context, HttpStatusCode.NotFound, EHC.H(176348));
				layout.Content = errorPage.HtmlCode;
				context.Response.StatusCode = (int)errorPage.HttpResponseCode;
			}

			context.SendAndClose(layout.TransformText(), EHC.H(176449));

			// Runs only after the response has been sent and closed, so work such as restarts
			// cannot cut off the page.
			if (postSendAction != null) {
				postSendAction();
			}
		}

		private static void SendResource(HttpContext context, string url) {
			try {
				// Maps the URL onto a manifest resource name by turning path separators into dots.
				string resourceName = $"SympholightCore{url.Replace(EHC.H(176569), EHC.H(5737)).Replace("/", EHC.H(5737))}";
				using (Stream resource = Assembly.GetExecutingAssembly().GetManifestResourceStream(resourceName)) {
					if (resource != null) {
						context.Response.ContentLength = resource.Length;
						context.Response.ContentType = MimeTypeUtility.GetMimeType(url);

						// HEAD and other methods get headers and the length but no body.
						if (HttpMethod.Get == context.Request.HttpMethod) {
							try {
								resource.CopyTo(context.Response.OutputStream);
							}
							catch (Exception ex) {
								context.Server.Log.Error(EHC.H(176572), ex);
							}
						}

						context.Response.Close();
					}
					else {
						context.CloseWithHttpError(HttpStatusCode.NotFound, EHC.H(176651));
					}
				}
			}
			catch (Exception) {
				context.CloseWithHttpError(HttpStatusCode.NotFound, EHC.H(176651));
			}
		}
	}
}
