namespace A {
	/// <summary>
	/// Template of a UI page section showing the web server login settings.
	/// </summary>
	internal class WebServerLoginTemplate : PageSectionTemplate {
		private readonly object webserverPort;
		private readonly object username;
		private readonly object validationFailure;
		private readonly object info;
		private readonly object error;

		public WebServerLoginTemplate(object webserverPort, object username, object validationFailure, object info, object error) {
			this.webserverPort = webserverPort;
			this.username = username;
			this.validationFailure = validationFailure;
			this.info = info;
			this.error = error;
		}

		public string TransformText() {
			this.WriteMessage("error", this.error);
			this.WriteMessage("info", this.info);
			this.WriteValues("webserverPort", this.webserverPort, "username", this.username, "validationFailure", this.validationFailure);
			return this.GenerationEnvironment.ToString();
		}
	}
}
