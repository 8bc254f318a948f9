namespace A {
	/// <summary>
	/// Template of a UI page section showing a failed action.
	/// </summary>
	internal class ActionFailedTemplate : PageSectionTemplate {
		private readonly object detail;
		private readonly object error;

		public ActionFailedTemplate(object detail, object error) {
			this.detail = detail;
			this.error = error;
		}

		public string TransformText() {
			this.WriteMessage("error", this.error);
			this.WriteValues("detail", this.detail);
			return this.GenerationEnvironment.ToString();
		}
	}
}
