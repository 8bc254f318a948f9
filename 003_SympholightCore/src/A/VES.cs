namespace A {
	/// <summary>
	/// Template of a UI page section showing a capture.
	/// </summary>
	internal class VES : PageSectionTemplate {
		private readonly object error;
		private readonly object info;

		public VES(object error, object info) {
			this.error = error;
			this.info = info;
		}

		public void N(string indent) {
			this.PushIndent(indent);
		}

		public string K() {
			this.WriteMessage("error", this.error);
			this.WriteMessage("info", this.info);
			return this.GenerationEnvironment.ToString();
		}
	}
}
