namespace A {
	using System.Collections.Specialized;

	using SympholightCore.Http.Core;

	/// <summary>
	/// A module of a <see cref="Menu" />: answers the URLs below the menu with its pages.
	/// </summary>
	internal interface IMenuModule {
		string Title { get; }

		string Uri { get; }

		/// <summary>
		/// True when the module reads a POST body as form fields; the menu then parses the body once
		/// for all its modules.
		/// </summary>
		bool ReadsFormData { get; }

		/// <summary>
		/// The module's pages for the URL relative to the menu, or null when it has none.
		/// </summary>
		MenuResult[] GetPages(HttpContext context, Menu menu, string url, bool hasUsers, NameValueCollection formData);
	}
}
