namespace A {
	/// <summary>
	/// Template of a UI page section showing the show file state.
	/// </summary>
	internal class ShowFileStateTemplate : PageSectionTemplate {
		private readonly object needsSaving;
		private readonly object error;
		private readonly object info;

		public ShowFileStateTemplate(object needsSaving, object error, object info) {
			this.needsSaving = needsSaving;
			this.error = error;
			this.info = info;
		}

		public string TransformText() {
			this.WriteMessage("error", this.error);
			this.WriteMessage("info", this.info);
			this.WriteValues("needsSaving", this.needsSaving);
			return this.GenerationEnvironment.ToString();
		}
	}
}
