namespace A {
	/// <summary>
	/// Template of a UI page section showing a capture.
	/// </summary>
	internal class PacketCaptureSectionTemplate : PageSectionTemplate {
		private readonly object error;
		private readonly object info;

		public PacketCaptureSectionTemplate(object error, object info) {
			this.error = error;
			this.info = info;
		}

		public string TransformText() {
			this.WriteMessage("error", this.error);
			this.WriteMessage("info", this.info);
			return this.GenerationEnvironment.ToString();
		}
	}
}
