namespace A {
	/// <summary>
	/// Template of a UI page section showing the show overview.
	/// </summary>
	internal class ShowOverviewTemplate : PageSectionTemplate {
		private readonly object name;
		private readonly object saveTimestamp;
		private readonly object layoutInfo;
		private readonly object deviceInfo;
		private readonly object creditsInfo;
		private readonly object devicesOffline;
		private readonly object creditsNeeded;
		private readonly object contentInfo;

		public ShowOverviewTemplate(object name, object saveTimestamp, object layoutInfo, object deviceInfo, object creditsInfo, object devicesOffline, object creditsNeeded, object contentInfo) {
			this.name = name;
			this.saveTimestamp = saveTimestamp;
			this.layoutInfo = layoutInfo;
			this.deviceInfo = deviceInfo;
			this.creditsInfo = creditsInfo;
			this.devicesOffline = devicesOffline;
			this.creditsNeeded = creditsNeeded;
			this.contentInfo = contentInfo;
		}

		public string TransformText() {
			this.WriteValues("name", this.name, "saveTimestamp", this.saveTimestamp, "layoutInfo", this.layoutInfo, "deviceInfo", this.deviceInfo, "creditsInfo", this.creditsInfo, "devicesOffline", this.devicesOffline, "creditsNeeded", this.creditsNeeded, "contentInfo", this.contentInfo);
			return this.GenerationEnvironment.ToString();
		}
	}
}
