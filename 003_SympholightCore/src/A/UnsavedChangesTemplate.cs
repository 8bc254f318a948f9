namespace A {
	/// <summary>
	/// Template of a UI page section showing whether the show has unsaved changes.
	/// </summary>
	internal class UnsavedChangesTemplate : PageSectionTemplate {
		private readonly object isDirty;

		public UnsavedChangesTemplate(object isDirty) {
			this.isDirty = isDirty;
		}

		public string TransformText() {
			this.WriteValues("isDirty", this.isDirty);
			return this.GenerationEnvironment.ToString();
		}
	}
}
