namespace A {
	/// <summary>
	/// Template of a UI page section showing a completed action.
	/// </summary>
	internal class ActionCompletedTemplate : PageSectionTemplate {
		private readonly object detail;
		private readonly object info;

		public ActionCompletedTemplate(object detail, object info) {
			this.detail = detail;
			this.info = info;
		}

		public string TransformText() {
			this.WriteMessage("info", this.info);
			this.WriteValues("detail", this.detail);
			return this.GenerationEnvironment.ToString();
		}
	}
}
