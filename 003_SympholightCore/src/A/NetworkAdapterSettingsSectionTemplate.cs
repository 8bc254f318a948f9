namespace A {
	/// <summary>
	/// Template of a UI page section showing a network adapter's settings.
	/// </summary>
	internal class NetworkAdapterSettingsSectionTemplate : PageSectionTemplate {
		private readonly object adapter;
		private readonly object configuration;
		private readonly object ipAddress;
		private readonly object subnetMask;
		private readonly object gateway;
		private readonly object error;
		private readonly object info;

		public NetworkAdapterSettingsSectionTemplate(object adapter, object configuration, object ipAddress, object subnetMask, object gateway, object error, object info) {
			this.adapter = adapter;
			this.configuration = configuration;
			this.ipAddress = ipAddress;
			this.subnetMask = subnetMask;
			this.gateway = gateway;
			this.error = error;
			this.info = info;
		}

		public string TransformText() {
			this.WriteMessage("error", this.error);
			this.WriteMessage("info", this.info);
			this.WriteValues("adapter", this.adapter, "configuration", this.configuration, "ipAddress", this.ipAddress, "subnetMask", this.subnetMask, "gateway", this.gateway);
			return this.GenerationEnvironment.ToString();
		}
	}
}
