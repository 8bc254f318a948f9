namespace A {
	using System.Web;

	/// <summary>
	/// Template of one section of a UI page: a heading and the section's markup.
	/// </summary>
	internal class SectionShellTemplate : SympholightCore.Templates.TextTemplateBase {
		/// <summary>The section heading.</summary>
		public string Heading;

		/// <summary>The section's markup.</summary>
		public string Content;

		public void Q(string indent) {
			this.PushIndent(indent);
		}

		public string TransformText() {
			this.Write("<section>\r\n");
			this.Write("<h2>" + HttpUtility.HtmlEncode(this.Heading) + "</h2>\r\n");
			this.Write(this.Content ?? string.Empty);
			this.Write("\r\n</section>\r\n");
			return this.GenerationEnvironment.ToString();
		}
	}
}
