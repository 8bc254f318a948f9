namespace A {
	using System;
	using System.Collections.Generic;
	using System.Collections.Specialized;
	using System.IO;
	using System.Linq;
	using System.Net;
	using System.Text;

	using SympholightCore.Http.Core;

	// A menu for the UI.
	internal sealed class Menu {
		// A list of all the modules of the menu.
		private readonly List<IMenuModule> moduleList;
		private readonly string title;
		private readonly string uri;
		private readonly bool requiresAuthentication;

		/// <summary>Initializes a new instance of the <see cref="Menu" /> class.</summary>
		/// <param name="title">The title of the menu.</param>
		/// <param name="uri">The unique URI identifying the menu.</param>
		/// <param name="requiresAuthentication">A value indicating whether users require authentication to access this menu/modules.</param>
		public Menu(string title, string uri, bool requiresAuthentication = true) {
			this.title = title;
			this.uri = uri;
			this.requiresAuthentication = requiresAuthentication;
			moduleList = new List<IMenuModule>();
			readOnlyModules = new System.Collections.ObjectModel.ReadOnlyCollection<IMenuModule>(moduleList);
		}

		private readonly IReadOnlyList<IMenuModule> readOnlyModules;

		/// <summary>
		///   Gets the title of the menu.
		/// </summary>
		/// <value>The title.</value>
		public string Title {
			get { return title; }
		}

		/// <summary>
		///   Gets the URI of the menu.
		/// </summary>
		/// <value>The URI.</value>
		public string Uri {
			get { return uri; }
		}

		/// <summary>
		///   Gets a value indicating whether the menu and its modules require authentication.
		/// </summary>
		public bool RequiresAuthentication {
			get { return requiresAuthentication; }
		}

		/// <summary>
		///   Gets the modules available in this menu.
		/// </summary>
		public IReadOnlyList<IMenuModule> Modules {
			get { return readOnlyModules; }
		}

		/// <summary>
		/// Adds a new module to the menu.
		/// </summary>
		/// <param name="module">The module.</param>
		public void AddModule(IMenuModule module) {
			if (!moduleList.Contains(module)) {
				moduleList.Add(module);
			}
		}

		/// <summary>
		/// Removes a module from the menu.
		/// </summary>
		/// <param name="module">The module.</param>
		public void RemoveModule(IMenuModule module) {
			moduleList.Remove(module);
		}

		/// <summary>
		/// Runs every module of the menu against the URL relative to this menu and joins their
		/// pages into one result.
		/// </summary>
		public MenuResult Handle(HttpContext context, string url, bool authenticated, bool hasUsers) {
			ReaderWriterObject postSend = new ReaderWriterObject();
			// Strips "/" plus the menu Uri, so "/setup/Edit" on menu "setup" becomes "/Edit".
			url = url.Substring(Uri.Length + 1);
			string html = string.Empty;
			string popup = null;
			HttpStatusCode? statusCode = null;

			// Login is enforced for any menu once users exist, even a menu marked anonymous.
			if ((RequiresAuthentication || hasUsers) && !authenticated) {
				return ContentManager.CreateErrorPage(context, HttpStatusCode.Unauthorized, context.Request.Headers.AllKeys.Contains("WWW-Authenticate") ? "Proxy Authentication Required" : "You are not logged in.");
			}

			if (moduleList.Count == 0) {
				return ContentManager.CreateErrorPage(context, HttpStatusCode.InternalServerError, "This menu has no modules. Please contact Sympholight support.");
			}

			List<Action> postSendActions = new List<Action>();
			postSend.postSendActions = postSendActions;
			NameValueCollection formData = null;
			// The request body is read once here and shared, since the input stream cannot be read
			// again by each module.
			if (context.Request.HttpMethod == HttpMethod.Post) {
				// These two POST endpoints are left unparsed so their body stays in the stream for
				// the module that handles them.
				if (!url.EndsWith("/LanguageChanged", true, System.Globalization.CultureInfo.InvariantCulture)
						&& !url.EndsWith("/Create", true, System.Globalization.CultureInfo.InvariantCulture)) {
					for (int i = 0; i < moduleList.Count; i++) {
						if (moduleList[i].ReadsFormData) {
							using (StreamReader reader = new StreamReader(context.Request.InputStream, Encoding.UTF8)) {
								formData = System.Web.HttpUtility.ParseQueryString(reader.ReadToEnd());
							}
							break;
						}
					}
				}
			}
			for (int i = 0; i < moduleList.Count; i++) {
				MenuResult[] results = moduleList[i].GetPages(context, this, url, hasUsers, formData);

				if (results != null) {
					for (int j = 0; j < results.Length; j++) {
						HandledResult handled = results[j] as HandledResult;
						if (handled != null) {
							// A module that handled the response itself ends the request at once;
							// later modules are not called.
							return handled;
						}

						PageResult page = results[j] as PageResult;
						if (page != null) {
							SectionShellTemplate shell = new SectionShellTemplate() { Heading = page.Title, Content = page.HtmlCode };
							shell.Q(EHC.H(176233));
							html += shell.TransformText();

							if (!string.IsNullOrEmpty(page.PopupHtmlCode)) {
								// When several pages supply a popup, the last one wins.
								popup = page.PopupHtmlCode;
							}

							// The status of the last page produced is the one returned.
							statusCode = page.HttpResponseCode;

							if (page.PostSendAction != null) {
								postSendActions.Add(page.PostSendAction);
							}
						}
					}
				}
			}

			Action postSendAction = null;
			if (postSendActions.Count > 0) {
				// All collected actions are chained into one so the page result carries a single
				// callback.
				postSendAction = postSend.sendAction;
			}

			// No module produced a page, which is treated as an unknown URL.
			if (statusCode == null) {
				return ContentManager.CreateErrorPage(context, HttpStatusCode.NotFound, "No modules available to handle this request.");
			}

			return new PageResult(Title, html, popup, statusCode.Value, postSendAction);
		}

		private sealed class ReaderWriterObject {
			public List<Action> postSendActions;

			public void sendAction() {
				for (int i = 0; i < postSendActions.Count; i++) {
					postSendActions[i]();
				}
			}
		}
	}
}
