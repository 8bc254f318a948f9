/*
 * Serves an admin web page for the Art-Net settings. A POST from this page's own form reads three
 * flags into the shared configuration and writes the whole configuration as XML to a file in the
 * user settings folder. The page is then rendered from the configuration's current values,
 * together with any success or failure message.
 */
namespace A {
    using System.IO;
    using System.Net;
    using System.Collections.Specialized;
    using SympholightCore.Http.Core;
    using Torverex.Contracts.Internal;


    internal class ArtNetSettingsPage : IMenuModule {
        private readonly ISympholightConfigurationInternal configuration;

        private readonly IPathHelper pathHelper;

        private readonly string title;

        private readonly string uri;

        private readonly log4net.ILog log = log4net.LogManager.GetLogger(
              OPS.K(5983), OPS.K(308035));

        public ArtNetSettingsPage(ISympholightConfigurationInternal configuration,
                IPathHelper pathHelper) {
            this.configuration = configuration;
            this.pathHelper = pathHelper;
            this.title = OPS.K(308048);
            this.uri = OPS.K(307689);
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
            // Both conditions must hold: the form's action field must equal the same key used for
            // this page's URI, and the request must be a POST. A GET or a post from another form
            // only renders the current values. If formData is null, the null-conditional index
            // yields null, so the test fails without an exception.
            if (formData?[OPS.K(307668)] == OPS.K(307689) && context.Request.HttpMethod == HttpMethod.Post) {
                string enabled = formData[OPS.K(307718)];
                string sync = formData[OPS.K(307745)];
                string optimizedTiming = formData[OPS.K(307766)];
                // Each flag is true only when its field is present, non-empty and equal to one
                // fixed value. An absent field, or any other value, sets the setting to false.
                this.configuration.ArtNetEnabled = !string.IsNullOrEmpty(enabled) && enabled == OPS.K(307815);
                this.configuration.ArtNetSync = !string.IsNullOrEmpty(sync) && sync == OPS.K(307815);
                this.configuration.ArtNetUseOptimizedTiming = !string.IsNullOrEmpty(optimizedTiming) && optimizedTiming == OPS.K(307815);
                // The success message is set before saving, so a failed save renders both the
                // success and the failure message.
                successMessage = OPS.K(307820);
                if (!this.SaveConfiguration())
                {
                    failureMessage = OPS.K(307861);
                }
            }
            // The template reads the configuration after any update, so it shows the values just
            // assigned even when writing the file failed.
            SympholightCore.Http.AdminPages.AdminPageStartup template = new SympholightCore.Http.AdminPages.AdminPageStartup(failureMessage, successMessage, this.configuration.ArtNetEnabled, this.configuration.ArtNetSync, this.configuration.ArtNetUseOptimizedTiming);
            template.PushIndent(OPS.K(307920));
            PageResult page = new PageResult(Title, template.Generate(),
                    HttpStatusCode.OK, null);
            return new MenuResult[] { page };
        }

        /// <summary>
        /// FileMode.Create truncates any existing file, and FileShare.Read lets readers open it
        /// during the write. An exception from path lookup, opening or serialization is logged as a
        /// warning without its details, and the method returns false.
        /// </summary>
        private bool SaveConfiguration() {
            try {
                using (FileStream stream = new FileInfo(this.pathHelper.GetPath(RootPathKind.UserSettings,
                        VersionedPath.LocalPath, OPS.K(307925))).Open(FileMode.Create,
                        FileAccess.Write, FileShare.Read)) {
                    this.configuration.SaveToXml(stream);
                    return true;
                }
            } catch (System.Exception) {
                this.log.Warn(OPS.K(307958));
                return false;
            }
        }
    }
}
