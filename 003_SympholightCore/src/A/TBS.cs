namespace A {
	/// <summary>
	/// Template of a UI page section showing the output and protection state.
	/// </summary>
	internal class TBS : PageSectionTemplate {
		private readonly object directXVersion;
		private readonly object dongleType;
		private readonly object dongleNumber;
		private readonly object degreeOfProtection;
		private readonly object features;
		private readonly object message;

		public TBS(object directXVersion, object dongleType, object dongleNumber, object degreeOfProtection, object features, object message) {
			this.directXVersion = directXVersion;
			this.dongleType = dongleType;
			this.dongleNumber = dongleNumber;
			this.degreeOfProtection = degreeOfProtection;
			this.features = features;
			this.message = message;
		}

		public void N(string indent) {
			this.PushIndent(indent);
		}

		public string K() {
			this.WriteMessage("info", this.message);
			this.WriteValues("directXVersion", this.directXVersion, "dongleType", this.dongleType, "dongleNumber", this.dongleNumber, "degreeOfProtection", this.degreeOfProtection, "features", this.features);
			return this.GenerationEnvironment.ToString();
		}
	}
}
