/*
 * Serves an admin web page for the backup settings and handles two kinds of POST. The settings
 * form checks the optional partner address, stores the values in the shared configuration, pushes
 * them into the backup manager and saves the configuration. The control form asks the backup
 * manager either to give control back or to reset, and passes that call through the
 * synchronization target. In every case the page is then rendered from the configuration and the
 * backup manager, with any messages.
 */
namespace A {
    using System.Net;
    using System.Collections.Specialized;

    using SympholightCore.Http.Core;
    using Torverex.Contracts.Internal;
    using Torverex.Contracts.Internal.Threading;
    using SympholightCore.Backup;
    using System;
    using System.Linq;



    internal class BackupSettingsPage : IMenuModule {
        private readonly ISympholightConfigurationInternal configuration;

        private readonly ISynchronizationTarget synchronizationTarget;

        private readonly IPathHelper pathHelper;

        private readonly IBackupManager backupManager;

        private readonly string title;

        private readonly string uri;

        private readonly log4net.ILog log = log4net.LogManager.GetLogger(
              OPS.K(5983), OPS.K(308035));


        public BackupSettingsPage(ISympholightConfigurationInternal configuration,
                ISynchronizationTarget synchronizationTarget,
                IPathHelper pathHelper,
                IBackupManager backupManager) {
            this.configuration = configuration;
            this.synchronizationTarget = synchronizationTarget;
            this.pathHelper = pathHelper;
            this.backupManager = backupManager;
            this.title = OPS.K(308750);
            this.uri = OPS.K(308081);
        }

        public string Title {
            get {
                return this.title;
            }
        }

        public string Uri {
            get {
                return this.uri;
            }
        }

        public bool ReadsFormData {
            get {
                return true;
            }
        }

        public MenuResult[] GetPages(HttpContext context, Menu menu, string url,
                bool hasUsers, NameValueCollection formData) {
            string failureMessage = null;
            string successMessage = null;
            if (context.Request.HttpMethod == HttpMethod.Post) {
                // Dispatches on the form's action field: one value means the settings form and
                // another means the control buttons. Any other POST only renders the page.
                if (formData?[OPS.K(307668)] == OPS.K(308081)) {
                    // failureMessage collects error texts by appending to an empty string. Below,
                    // an empty result is turned back into null, and only a null result lets the
                    // settings be applied.
                    failureMessage = string.Empty;
                    string enabled = formData[OPS.K(308110)];
                    string projectFilePath = formData[OPS.K(308137)];
                    string partnerAddress = formData[OPS.K(308166)];
                    string master = formData[OPS.K(308197)];
                    // Only the presence of these two fields matters: any value, even an empty one,
                    // counts as set.
                    bool isEnabled = enabled != null;
                    bool isMaster = master != null;
                    // An empty or missing partner address is accepted. A non-empty one must parse
                    // as an IP address, so text such as a host name fails and nothing is stored.
                    if (!string.IsNullOrEmpty(partnerAddress) && !IPAddress.TryParse(partnerAddress, out IPAddress _)) {
                        failureMessage += OPS.K(308226);
                    }
                    failureMessage = failureMessage.Equals(string.Empty) ? null : failureMessage;
                    // On any validation error, neither the configuration nor the backup manager is
                    // changed.
                    if (failureMessage == null) {
                        this.configuration.IsBackupEnabled = isEnabled;
                        this.configuration.IsBackupMaster = isMaster;
                        this.configuration.BackupPartnerAddress = partnerAddress;
                        this.configuration.BackupProjectFilePath = projectFilePath;
                        // The manager is disabled first, its role, partner address and file are
                        // set, and it is re-enabled last from the configuration. This way every
                        // new value is in place before it can be enabled again. The partner
                        // address comes from GetBackupPartnerAddress, not from the raw form text.
                        this.backupManager.Enabled = false;
                        this.backupManager.IsMaster = this.configuration.IsBackupMaster;
                        this.backupManager.PartnerAddress = this.configuration.GetBackupPartnerAddress();
                        this.backupManager.ShowFile = this.configuration.BackupProjectFilePath;
                        this.backupManager.Enabled = this.configuration.IsBackupEnabled;
                        // The new values are already applied in memory even if writing them fails;
                        // only the message differs.
                        if (this.SaveConfiguration()) {
                            successMessage = OPS.K(308297);
                        } else {
                            failureMessage = OPS.K(308360);
                        }
                        // The change is logged with the client's remote address whether or not the
                        // save succeeded.
                        log.Info(String.Format(OPS.K(308530), context.Request.RemoteEndPoint.Address));
                    }
                }
                else if (formData?[OPS.K(307668)] == OPS.K(308631)) {
                    // The pressed button is detected by which key is present in the form, not by
                    // its value. If neither key is present, nothing happens.
                    if (formData.AllKeys.Contains(OPS.K(308660))) {
                        // The manager call is passed to the synchronization target's
                        // ExecuteSynchronized instead of being called directly here.
                        synchronizationTarget.ExecuteSynchronized(() => {
                            this.backupManager.GiveControlBack();
                        });
                    }
                    else if (formData.AllKeys.Contains(OPS.K(308715))) {
                        synchronizationTarget.ExecuteSynchronized(() => {
                            this.backupManager.Reset();
                        });
                    }
                }
            }
            SympholightCore.WebApi.Backup.BackupSettingsTemplate template = new SympholightCore.WebApi.Backup.BackupSettingsTemplate(this.configuration, backupManager) {
                FailureMessage = failureMessage,
                SuccessMessage = successMessage
            };
            template.PushIndent(OPS.K(307920));
            PageResult page = new PageResult(Title, template.TransformText(),
                    HttpStatusCode.OK, null);
            return new MenuResult[] { page };
        }

        /// <summary>
        /// Path resolution and writing are left to the configuration. A non-null return is an error
        /// text, which is logged and turned into false.
        /// </summary>
        private bool SaveConfiguration() {
            string error = this.configuration.SaveToFile(pathHelper);
            if (error != null) {
                log.Warn(error);
            }
            return error == null;
        }
    }
}
