namespace A {
	/// <summary>
	/// Template of a UI page section showing the playlist view.
	/// </summary>
	internal class PlaylistViewTemplate : PageSectionTemplate {
		public PlaylistViewTemplate() {
		}

		public void Q(string indent) {
			this.PushIndent(indent);
		}

		public string H() {
			return this.GenerationEnvironment.ToString();
		}
	}
}
