namespace A {
	/// <summary>
	/// Template of a UI page section showing a dongle change.
	/// </summary>
	internal class QBS : PageSectionTemplate {
		private readonly object newDongleId;
		private readonly object features;
		private readonly object error;
		private readonly object info;

		public QBS(object newDongleId, object features, object error, object info) {
			this.newDongleId = newDongleId;
			this.features = features;
			this.error = error;
			this.info = info;
		}

		public void N(string indent) {
			this.PushIndent(indent);
		}

		public string K() {
			this.WriteMessage("error", this.error);
			this.WriteMessage("info", this.info);
			this.WriteValues("newDongleId", this.newDongleId, "features", this.features);
			return this.GenerationEnvironment.ToString();
		}
	}
}
