namespace A {
	using System.CodeDom.Compiler;
	using System.Collections.Generic;

	[System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.TextTemplating", "15.0.0.0")]
	internal class DeviceListPage : DeviceListPageBase {
		public readonly List<DeviceRow> Devices = new List<DeviceRow>();
		private bool toggle = true;
		private readonly string successMessage;

		public DeviceListPage(string successMessage = null) {
			this.successMessage = successMessage;
		}

		public virtual string TransformText() {
			if (!string.IsNullOrEmpty(SuccessMessage)) {
				Write(EHC.H(177423));
				Write(this.ToStringHelper.ToStringWithCulture(SuccessMessage));
				Write(EHC.H(177390));
			}
			Write(EHC.H(184086));
			foreach (DeviceRow device in this.Devices) {
				Write(EHC.H(178441));
				Write(this.ToStringHelper.ToStringWithCulture(NextAlternateClass()));
				Write(EHC.H(184480));
				Write(this.ToStringHelper.ToStringWithCulture(device.StatusColor));
				Write(EHC.H(184920));
				Write(this.ToStringHelper.ToStringWithCulture(device.Name));
				Write(EHC.H(185033));
				Write(this.ToStringHelper.ToStringWithCulture(device.DeviceType));
				Write(EHC.H(185189));
				if (device.IsCriticalUpdateAvailable) {
					Write(EHC.H(185218));
				}
				Write(EHC.H(185277));
				if (device.Version != null) {
					Write(EHC.H(185282));
					if (device.IsCriticalUpdateAvailable) {
						Write(EHC.H(185303));
					} else {
						Write(EHC.H(185320));
					}
					Write(EHC.H(56705));
					Write(this.ToStringHelper.ToStringWithCulture(device.Version));
					Write(EHC.H(24929));
				}
				Write(EHC.H(185335));
				if (device.Temperature != null) {
					Write(EHC.H(185362));
					if (device.TemperatureRangeError) {
						Write(EHC.H(185218));
					} else {
						Write(EHC.H(185459));
					}
					Write(EHC.H(185490));
					Write(this.ToStringHelper.ToStringWithCulture(device.Temperature));
					Write(EHC.H(185521));
				}
				Write(EHC.H(185534));
				Write(this.ToStringHelper.ToStringWithCulture(device.Ip));
				Write(EHC.H(185744));
				Write(this.ToStringHelper.ToStringWithCulture(device.ConnectedTo));
				Write(EHC.H(185916));
				if (device.Identifier != null) {
					Write(EHC.H(186009));
					Write(this.ToStringHelper.ToStringWithCulture(device.Identifier));
					Write(EHC.H(186351));
					if (device.IsShowElement) {
						Write(EHC.H(186368));
					}
					Write(EHC.H(176233));
					if (device.IsShowElement) {
						Write(EHC.H(176233));
						if (device.IsFirmwareUpdateAvailable) {
							Write(EHC.H(186524));
						}
						Write(EHC.H(176233));
					}
					Write(EHC.H(186718));
				}
				Write(EHC.H(186753));
			}
			Write(EHC.H(186792));
			return this.GenerationEnvironment.ToString();
		}

		public string SuccessMessage {
			get {
				return this.successMessage;
			}
		}

		public string NextAlternateClass() {
			string x = this.toggle ? EHC.H(184064) : EHC.H(184057);
			this.toggle = !this.toggle;

			return x;
		}

		internal sealed class DeviceRow {
			private readonly string statusColor;
			private readonly string name;
			private readonly string deviceType;
			private readonly string version;
			private readonly string temperature;
			private readonly bool temperatureRangeError;
			private readonly string ip;
			private readonly string connectedTo;
			private readonly bool isFirmwareUpdateAvailable;
			private readonly bool isCriticalUpdateAvailable;
			private readonly string identifier;
			private readonly bool isShowElement;

			public DeviceRow(
					string statusColor, string name,
					string deviceType,
					string version,
					string temperature,
					bool temperatureRangeError,
					string ip,
					string connectedTo,
					bool isFirmwareUpdateAvailable,
					bool isCriticalUpdateAvailable,
					string identifier,
					bool isShowElement) {
				this.statusColor = statusColor;
				this.name = name.Replace(EHC.H(157636), EHC.H(202667)).Replace(EHC.H(164006), EHC.H(230994)).Replace(EHC.H(131154), EHC.H(231003));
				this.deviceType = deviceType;
				this.version = version;
				this.temperature = temperature;
				this.temperatureRangeError = temperatureRangeError;
				this.ip = ip;
				this.connectedTo = connectedTo;
				this.isFirmwareUpdateAvailable = isFirmwareUpdateAvailable;
				this.isCriticalUpdateAvailable = isCriticalUpdateAvailable;
				this.identifier = identifier;
				this.isShowElement = isShowElement;
			}

			public string StatusColor {
				get {
					return this.statusColor;
				}
			}

			public string Name {
				get {
					return this.name;
				}
			}

			public string DeviceType {
				get {
					return this.deviceType;
				}
			}

			public string Version {
				get {
					return this.version;
				}
			}

			public string Temperature {
				get {
					return this.temperature;
				}
			}

			public bool TemperatureRangeError {
				get {
					return this.temperatureRangeError;
				}
			}

			public string Ip {
				get {
					return this.ip;
				}
			}

			public string ConnectedTo {
				get {
					return this.connectedTo;
				}
			}

			public bool IsFirmwareUpdateAvailable {
				get {
					return this.isFirmwareUpdateAvailable;
				}
			}

			public bool IsCriticalUpdateAvailable {
				get {
					return this.isCriticalUpdateAvailable;
				}
			}

			public string Identifier {
				get {
					return this.identifier;
				}
			}

			public bool IsShowElement {
				get {
					return this.isShowElement;
				}
			}
		}
	}
}
