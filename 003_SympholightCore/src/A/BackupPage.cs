namespace A {
	using System.Net;

	using SympholightCore.Backup;
	using Torverex.Contracts.Internal;

	[System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.TextTemplating", "15.0.0.0")]
	internal class BackupPage : BackupPageBase {
		private bool toggle;
		private readonly bool enabled;
		private readonly bool isMaster;
		private readonly string partnerAddress;
		private readonly string projectFilePath;
		private string failureMessage;
		private string successMessage;
		private readonly string backupStatus;
		private readonly bool backupResetEnabled;
		private readonly bool giveControlBackEnabled;
		private readonly bool isCorePlatform;

		public BackupPage(ISympholightConfigurationInternal configuration, IBackupManager backupManager) {
			enabled = configuration.IsBackupEnabled;
			isMaster = configuration.IsBackupMaster;
			partnerAddress = configuration.BackupPartnerAddress != null ? configuration.BackupPartnerAddress : IPAddress.Any.ToString();
			projectFilePath = configuration.BackupProjectFilePath != null ? configuration.BackupProjectFilePath : string.Empty;
			backupStatus = backupManager.GetStatusString();
			backupResetEnabled = backupManager.Enabled && backupManager.Status == SympholightCore.Backup.BackupStatus.Error;
			giveControlBackEnabled = backupManager.Enabled && !backupManager.IsMaster && backupManager.Status.Equals(SympholightCore.Backup.BackupStatus.Backup);
			isCorePlatform = backupManager.IsCorePlatform;
		}


		public virtual string TransformText() {
			if (!string.IsNullOrEmpty(FailureMessage)) {
				Write(EHC.H(177345));
				Write(this.ToStringHelper.ToStringWithCulture(FailureMessage));
				Write(EHC.H(177390));
			}
			Write(EHC.H(138575));
			if (!string.IsNullOrEmpty(SuccessMessage)) {
				Write(EHC.H(177423));
				Write(this.ToStringHelper.ToStringWithCulture(SuccessMessage));
				Write(EHC.H(177390));
			}
			Write(EHC.H(177472));
			Write(this.ToStringHelper.ToStringWithCulture(NextAlternateClass()));
			Write(EHC.H(177778));
			Write(this.ToStringHelper.ToStringWithCulture(Enabled ? EHC.H(178138) : ""));
			Write(EHC.H(178155));
			if (IsCorePlattform) {
				Write(EHC.H(178441));
				Write(this.ToStringHelper.ToStringWithCulture(NextAlternateClass()));
				Write(EHC.H(178468));
				Write(this.ToStringHelper.ToStringWithCulture(ShowFile));
				Write(EHC.H(178916));
			} else {
				Write(EHC.H(178441));
				Write(this.ToStringHelper.ToStringWithCulture(NextAlternateClass()));
				Write(EHC.H(178468));
				Write(this.ToStringHelper.ToStringWithCulture(ShowFile));
				Write(EHC.H(179236));
			}
			Write(EHC.H(179550));
			Write(this.ToStringHelper.ToStringWithCulture(NextAlternateClass()));
			Write(EHC.H(179581));
			Write(this.ToStringHelper.ToStringWithCulture(PartnerAddress));
			Write(EHC.H(180057));
			Write(this.ToStringHelper.ToStringWithCulture(NextAlternateClass()));
			Write(EHC.H(180323));
			Write(this.ToStringHelper.ToStringWithCulture(IsMaster ? EHC.H(178138) : ""));
			Write(EHC.H(180705));
			Write(this.ToStringHelper.ToStringWithCulture(NextAlternateClass()));
			Write(EHC.H(181019));
			Write(this.ToStringHelper.ToStringWithCulture(NextAlternateClass()));
			Write(EHC.H(181985));
			Write(this.ToStringHelper.ToStringWithCulture(BackupStatus));
			Write(EHC.H(182257));
			Write(this.ToStringHelper.ToStringWithCulture(NextAlternateClass()));
			Write(EHC.H(182316));
			Write(this.ToStringHelper.ToStringWithCulture(BackupGiveControlBackEnabled ? "" : EHC.H(182744)));
			Write(EHC.H(182761));
			Write(this.ToStringHelper.ToStringWithCulture(NextAlternateClass()));
			Write(EHC.H(183123));
			Write(this.ToStringHelper.ToStringWithCulture(BackupResetEnabled ? "" : EHC.H(182744)));
			Write(EHC.H(183525));
			return this.GenerationEnvironment.ToString();
		}

		public bool Enabled {
			get {
				return this.enabled;
			}
		}

		public bool IsMaster {
			get {
				return this.isMaster;
			}
		}

		public string PartnerAddress {
			get {
				return this.partnerAddress;
			}
		}

		public string ShowFile {
			get {
				return this.projectFilePath;
			}
		}

		public string FailureMessage {
			get {
				return this.failureMessage;
			}
			set {
				this.failureMessage = value;
			}
		}

		public string SuccessMessage {
			get {
				return this.successMessage;
			}
			set {
				this.successMessage = value;
			}
		}
		public string BackupStatus {
			get { return backupStatus; }
		}

		public bool BackupResetEnabled {
			get { return this.backupResetEnabled; }
		}

		public bool BackupGiveControlBackEnabled {
			get { return this.giveControlBackEnabled; }
		}

		public bool IsCorePlattform {
			get { return this.isCorePlatform; }
		}

		public string NextAlternateClass() {
			string x = this.toggle ? EHC.H(184064) : EHC.H(184057);
			this.toggle = !this.toggle;

			return x;
		}
	}
}
