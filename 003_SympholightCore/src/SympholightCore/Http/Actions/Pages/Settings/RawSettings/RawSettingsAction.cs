/*
 * Serves the backup settings page. One POST form stores backup enablement, master role, partner
 * address and project file path, passes them to the backup manager and saves the configuration.
 * Another form asks the backup manager to give control back or to reset, with each call run
 * through the synchronization target. The page is then rendered by BackupSettingsTemplate from the
 * configuration and the backup manager, together with any messages.
 */
using System;
using System.Collections.Specialized;
using System.Linq;
using System.Net;
using Autofac;
using SympholightCore.Backup;
using log4net;
using SympholightCore.Http.Core;
using Torverex.Contracts.Internal.Threading;
using Torverex.Contracts;
using Torverex.Contracts.Internal;
using A;

namespace SympholightCore.Http.Actions.Pages.Settings.RawSettings {
    internal class RawSettingsAction : IMenuModule {
        
        private readonly ILog log = LogManager.GetLogger(EHC.H(1108), EHC.H(270638));
        
        private readonly ISympholightConfigurationInternal configuration;
        
        private readonly ISynchronizationTarget synchronizationTarget;
        
        private readonly IPathHelper pathHelper;
        
        private readonly IBackupManager backupManager;
        
        private readonly string title;
        
        private readonly string uri;
        
        public RawSettingsAction(ISympholightConfigurationInternal config, ISynchronizationTarget driver, IPathHelper pathHelper, IBackupManager backupManager) {
            this.configuration = config;
            this.synchronizationTarget = driver;
            this.pathHelper = pathHelper;
            this.backupManager = backupManager;

            this.title = EHC.H(270651);
            this.uri = EHC.H(269964);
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
        
        public MenuResult[] GetPages(HttpContext context, Menu menu, string url, bool hasUsers, NameValueCollection formData) {
            string failureMessage = null;
            string successMessage = null;

            if (context.Request.HttpMethod == HttpMethod.Post) {
                // With formData null, the ?. lookup yields null, so neither action matches and the
                // POST changes nothing.
                if ((formData?[EHC.H(269943)]) == EHC.H(269964)) {
                    // The failure message starts as an empty string so validation errors can be
                    // appended. It is turned back into null below when none were added.
                    failureMessage = string.Empty;

                    var configBackupEnabled = formData[EHC.H(269993)];
                    var configProjectFilePath = formData[EHC.H(270020)];
                    var configPartnerAddress = formData[EHC.H(270049)];
                    var configIsMaster = formData[EHC.H(270080)];

                    // Checkbox fields count as on whenever they are present, whatever their value.
                    var isBackupEnabled = configBackupEnabled != null;
                    var isBackupMaster = configIsMaster != null;

                    if (!string.IsNullOrEmpty(configPartnerAddress) && !IPAddress.TryParse(configPartnerAddress, out var _)) {
                        failureMessage += EHC.H(270109);
                    }

                    failureMessage = failureMessage.Equals(string.Empty) ? null : failureMessage;

                    if (failureMessage == null) {
                        configuration.IsBackupEnabled = isBackupEnabled;
                        configuration.IsBackupMaster = isBackupMaster;
                        configuration.BackupPartnerAddress = configPartnerAddress;
                        configuration.BackupProjectFilePath = configProjectFilePath;

                        // The manager is disabled first and re-enabled last with the configured
                        // value, so its role, partner address and file change while it is
                        // disabled.
                        backupManager.Enabled = false;

                        backupManager.IsMaster = configuration.IsBackupMaster;
                        // The manager gets the partner address from GetBackupPartnerAddress, not
                        // the raw string stored above.
                        backupManager.PartnerAddress = configuration.GetBackupPartnerAddress();
                        backupManager.ShowFile = configuration.BackupProjectFilePath;
                        backupManager.Enabled = configuration.IsBackupEnabled;

                        if (SaveConfiguration()) {
                            successMessage = EHC.H(270180);
                        }
                        else {
                            failureMessage = EHC.H(270243);
                        }

                        log.Info(string.Format(EHC.H(270413), context.Request.RemoteEndPoint.Address));
                    }
                }
                else if ((formData?[EHC.H(269943)]) == EHC.H(270514)) {
                    // The presence of the key decides the command, not its value. If both keys are
                    // present, only GiveControlBack runs.
                    if (formData.AllKeys.Contains(EHC.H(270543))) {
                        // Both commands go through ExecuteSynchronized on the synchronization
                        // target instead of being called directly here.
                        synchronizationTarget.ExecuteSynchronized(() => backupManager.GiveControlBack());
                    }
                    else if (formData.AllKeys.Contains(EHC.H(270598))) {
                        synchronizationTarget.ExecuteSynchronized(() => backupManager.Reset());
                    }
                }
            }

            var body = new SympholightCore.WebApi.Backup.BackupSettingsTemplate(configuration, backupManager) {
                FailureMessage = failureMessage,
                SuccessMessage = successMessage
            };
            
            body.PushIndent(EHC.H(270633));

            MenuResult response = new PageResult(Title, body.TransformText(), HttpStatusCode.OK, null);
            
            return new[] { response };
        }

        private bool SaveConfiguration() {
            // SaveToFile reports failure as a non-null message, which is logged as a warning; null
            // means the save succeeded.
            string errorMessage = configuration.SaveToFile(pathHelper);

            if (errorMessage != null) {
                log.Warn(errorMessage);
            }
            
            return errorMessage == null;
        }
    }
}
