namespace A {
	using System.Web;

	using Torverex.Contracts.Internal;

	/// <summary>
	/// Template of a whole UI page: title, navigation and content.
	/// </summary>
	internal class PageLayoutTemplate : SympholightCore.Templates.TextTemplateBase {
		private readonly IPlatformFeatures platformFeatures;

		/// <summary>The page title.</summary>
		public string Title = "SympholightCore";

		/// <summary>The navigation markup.</summary>
		public string Navigation;

		/// <summary>The content markup.</summary>
		public string Content;

		public PageLayoutTemplate(IPlatformFeatures platformFeatures) {
			this.platformFeatures = platformFeatures;
		}

		public string TransformText() {
			this.Write("<!DOCTYPE html>\r\n<html>\r\n<head>\r\n<meta charset=\"utf-8\"/>\r\n");
			this.Write("<title>" + HttpUtility.HtmlEncode(this.Title) + "</title>\r\n</head>\r\n<body>\r\n");
			this.Write("<h1>" + HttpUtility.HtmlEncode(this.Title) + "</h1>\r\n");
			this.Write("<nav>\r\n" + (this.Navigation ?? string.Empty) + "</nav>\r\n");
			this.Write("<main>\r\n" + (this.Content ?? string.Empty) + "</main>\r\n");
			this.Write("<footer>SympholightCore " + HttpUtility.HtmlEncode(ContentManager.VersionString) + "</footer>\r\n");
			this.Write("</body>\r\n</html>\r\n");
			return this.GenerationEnvironment.ToString();
		}
	}
}
