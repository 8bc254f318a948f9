namespace A {
	using System.Web;

	/// <summary>
	/// Template of the general settings section: a form with the current values, posted back to
	/// the page, and the reset and push buttons of the data-collection configuration.
	/// </summary>
	internal class GeneralSettingsTemplate : PageSectionTemplate {
		private readonly string name;
		private readonly string engineFps;
		private readonly bool autoRestoreProject;
		private readonly int autoSaveInterval;
		private readonly bool automaticNodeReplacement;
		private readonly string maximumLogFileAge;
		private readonly bool logDebugToFile;
		private readonly bool ebusDebugging;
		private readonly string errorMessage;
		private readonly string infoMessage;

		public GeneralSettingsTemplate(string name, string engineFps, bool autoRestoreProject, int autoSaveInterval, bool automaticNodeReplacement, string maximumLogFileAge, bool logDebugToFile, bool ebusDebugging, string errorMessage, string infoMessage) {
			this.name = name;
			this.engineFps = engineFps;
			this.autoRestoreProject = autoRestoreProject;
			this.autoSaveInterval = autoSaveInterval;
			this.automaticNodeReplacement = automaticNodeReplacement;
			this.maximumLogFileAge = maximumLogFileAge;
			this.logDebugToFile = logDebugToFile;
			this.ebusDebugging = ebusDebugging;
			this.errorMessage = errorMessage;
			this.infoMessage = infoMessage;
		}

		public string TransformText() {
			this.WriteMessage("error", this.errorMessage);
			this.WriteMessage("info", this.infoMessage);
			this.Write("<form method=\"post\">\r\n");
			this.Hidden(OPS.K(307668), OPS.K(312015));
			this.Input(OPS.K(312040), "text", this.name);
			this.Input(OPS.K(312061), "number", this.engineFps);
			this.Check(OPS.K(312080), this.autoRestoreProject);
			this.Input(OPS.K(312111), "number", this.autoSaveInterval.ToString(System.Globalization.CultureInfo.InvariantCulture));
			this.Check(OPS.K(312144), this.automaticNodeReplacement);
			this.Input(OPS.K(312201), "number", this.maximumLogFileAge);
			this.Check(OPS.K(312236), this.logDebugToFile);
			this.Check(OPS.K(312265), this.ebusDebugging);
			this.Write("<input type=\"submit\"/>\r\n</form>\r\n");
			this.Write("<form method=\"post\">\r\n");
			this.Hidden(OPS.K(307668), OPS.K(312793));
			this.Write("<button name=\"" + OPS.K(312834) + "\" value=\"" + OPS.K(312847) + "\">" + OPS.K(312847) + "</button>\r\n");
			this.Write("<button name=\"" + OPS.K(312834) + "\" value=\"" + OPS.K(313143) + "\">" + OPS.K(313143) + "</button>\r\n");
			this.Write("</form>\r\n");
			return this.GenerationEnvironment.ToString();
		}

		private void Hidden(string field, string value) {
			this.Write("<input type=\"hidden\" name=\"" + field + "\" value=\"" + HttpUtility.HtmlAttributeEncode(value) + "\"/>\r\n");
		}

		private void Input(string field, string type, string value) {
			this.Write("<label>" + field + " <input type=\"" + type + "\" name=\"" + field + "\" value=\"" + HttpUtility.HtmlAttributeEncode(value ?? string.Empty) + "\"/></label><br/>\r\n");
		}

		private void Check(string field, bool value) {
			this.Write("<label>" + field + " <input type=\"checkbox\" name=\"" + field + "\"" + (value ? " checked=\"checked\"" : string.Empty) + "/></label><br/>\r\n");
		}
	}
}
