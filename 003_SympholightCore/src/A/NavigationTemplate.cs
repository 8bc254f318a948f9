namespace A {
	using System.Collections.Generic;
	using System.Web;

	/// <summary>
	/// Template of the UI navigation: a link to each menu, the current one marked.
	/// </summary>
	internal class NavigationTemplate : SympholightCore.Templates.TextTemplateBase {
		private readonly Menu currentMenu;

		/// <summary>The menus to list.</summary>
		public IList<Menu> Menus;

		public NavigationTemplate(Menu currentMenu) {
			this.currentMenu = currentMenu;
		}

		public void Q(string indent) {
			this.PushIndent(indent);
		}

		public string H() {
			this.Write("<ul>\r\n");
			if (this.Menus != null) {
				foreach (Menu menu in this.Menus) {
					string current = menu == this.currentMenu ? " class=\"current\"" : string.Empty;
					this.Write("<li" + current + "><a href=\"/ui/" + HttpUtility.HtmlAttributeEncode(menu.Uri) + "\">" + HttpUtility.HtmlEncode(menu.Title) + "</a></li>\r\n");
				}
			}
			this.Write("</ul>\r\n");
			return this.GenerationEnvironment.ToString();
		}
	}
}
