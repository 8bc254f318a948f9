using System.Web;
using SympholightCore.Http.AdminPages;

namespace SympholightCore.Http.Pages
{
	/// <summary>
	/// The body of the sACN settings page: the result messages and a form with the two sACN
	/// switches. The form posts back to the page with the page's own uri in the requested-uri
	/// field, the field SacnSettingsPage checks before it applies a post; a ticked checkbox posts
	/// the browser's "on" value.
	/// </summary>
	internal class SacnSettingsPageContent : AdminPageBaseModuleBase
	{
		private readonly string failureMessage;
		private readonly string successMessage;
		private readonly bool sacnEnabled;
		private readonly bool sacnUseOptimizedTiming;

		public SacnSettingsPageContent(string failureMessage, string successMessage, bool sacnEnabled, bool sacnUseOptimizedTiming)
		{
			this.failureMessage = failureMessage;
			this.successMessage = successMessage;
			this.sacnEnabled = sacnEnabled;
			this.sacnUseOptimizedTiming = sacnUseOptimizedTiming;
		}

		/// <summary>
		/// The name format of the page's file; {0} is the page's uri. It names the form.
		/// </summary>
		public string Filename { get; set; }

		/// <summary>
		/// Renders the page body.
		/// </summary>
		public string ProduceOutput()
		{
			if (!string.IsNullOrEmpty(this.failureMessage))
			{
				this.Write("<div class=\"alert error\"><p><strong>" + HttpUtility.HtmlEncode(this.failureMessage) + "</strong></p></div>");
			}
			if (!string.IsNullOrEmpty(this.successMessage))
			{
				this.Write("<div class=\"alert success\"><p><strong>" + HttpUtility.HtmlEncode(this.successMessage) + "</strong></p></div>");
			}
			string formName = string.IsNullOrEmpty(this.Filename) ? Loc.Strings.BrowserUiSacnUrl : string.Format(this.Filename, Loc.Strings.BrowserUiSacnUrl);
			this.Write("<form method=\"post\" name=\"" + HttpUtility.HtmlAttributeEncode(formName) + "\">");
			this.Write("<input type=\"hidden\" name=\"" + Loc.Strings.BrowserUiRequestedUri + "\" value=\"" + Loc.Strings.BrowserUiSacnUrl + "\" />");
			this.Write("<fieldset><label><input type=\"checkbox\" name=\"" + Loc.Strings.BrowserUiSacnEnable + "\"" + (this.sacnEnabled ? " checked" : "") + " /> " + Loc.Strings.BrowserUiSacnText + "</label></fieldset>");
			this.Write("<fieldset><label><input type=\"checkbox\" name=\"" + Loc.Strings.BrowserUiSacnNoOptimize + "\"" + (this.sacnUseOptimizedTiming ? " checked" : "") + " /> " + Loc.Strings.BrowserUiSacnText + " optimized timing</label></fieldset>");
			this.Write("<input type=\"submit\" /></form>");
			return this.GenerationEnvironment.ToString();
		}
	}
}
