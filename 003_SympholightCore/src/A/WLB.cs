namespace A {
	using System.Web;

	/// <summary>
	/// Template of one section of a UI page: a heading and the section's markup.
	/// </summary>
	internal class WLB : SympholightCore.Templates.TextTemplateBase {
		/// <summary>The section heading.</summary>
		public string byx;

		/// <summary>The section's markup.</summary>
		public string E;

		public void Q(string indent) {
			this.PushIndent(indent);
		}

		public string H() {
			this.Write("<section>\r\n");
			this.Write("<h2>" + HttpUtility.HtmlEncode(this.byx) + "</h2>\r\n");
			this.Write(this.E ?? string.Empty);
			this.Write("\r\n</section>\r\n");
			return this.GenerationEnvironment.ToString();
		}
	}
}
