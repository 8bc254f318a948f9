/*
 * Serves the REST API network settings page. A multipart POST to the parameter url switches HTTP
 * and HTTPS access and the custom SSL certificate flag, stores the certificate password, and
 * writes an uploaded certificate into the settings directory. The shared configuration is changed
 * in memory first and then saved to the settings file. The page is rendered from the configuration
 * afterwards, with isNotMaster telling the template whether the hardware base is one of the two
 * master kinds.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Net;
using Torverex.Contracts;
using Torverex.Contracts.Internal;
using HttpMultipartParser;
using log4net;
using SympholightCore.Http.Core;
using System.Globalization;
using System.IO;
using A;

namespace SympholightCore.Http.Actions.Pages.Settings.Network
{
    internal sealed class NetworkSettingsAction : IMenuModule
    {
        private readonly ILog log = LogManager.GetLogger(EHC.H(1108), EHC.H(270638));
        private readonly SympholightHardwareBase hardwareBase;
        private readonly ISympholightConfigurationInternal configuration;
        private readonly IPathHelper pathHelper;
        private readonly string title;
        private readonly string uri;
        public NetworkSettingsAction(SympholightHardwareBase hardwareBase, ISympholightConfigurationInternal config, IPathHelper pathHelper)
        {
            this.hardwareBase = hardwareBase;
            this.configuration = config;
            this.pathHelper = pathHelper;

            this.title = EHC.H(272136);
            this.uri = EHC.H(272171);
        }

        public string Title
        {
            get
            {
                return this.title;
            }
        }

        public string Uri
        {
            get
            {
                return this.uri;
            }
        }

        public bool ReadsFormData
        {
            get
            {
                return true;
            }
        }

        public MenuResult[] GetPages(HttpContext context, Menu menu, string url, bool hasUsers, NameValueCollection formData)
        {
            string failureMessage = null;
            string successMessage = null;

            var endsWithParams = url.EndsWith(EHC.H(177209), true, CultureInfo.InvariantCulture);
            // True for every hardware base other than MasterSussex and Master.
            var isNotMaster = hardwareBase != SympholightHardwareBase.MasterSussex && hardwareBase != SympholightHardwareBase.Master;

            #region POST

            // Only POSTs whose url ends with the parameter suffix are handled. Their body is
            // parsed as multipart from the raw input stream, not taken from formData.
            if (context.Request.HttpMethod == HttpMethod.Post && endsWithParams) {
                MultipartFormDataParser multipartParams = new MultipartFormDataParser(context.Request.InputStream);

                string configRestEnabled = multipartParams.GetParameterValue(EHC.H(271047));
                // A switch is on only when its parameter equals the EHC.H(271076) value; a missing
                // or empty parameter switches it off.
                configuration.EnableRestHttp = !string.IsNullOrEmpty(configRestEnabled) && configRestEnabled == EHC.H(271076);

                string configRestSecureEnabled = multipartParams.GetParameterValue(EHC.H(271081));
                configuration.EnableRestHttps = !string.IsNullOrEmpty(configRestSecureEnabled) && configRestSecureEnabled == EHC.H(271076);

                string useSslCustomCertificate = multipartParams.GetParameterValue(EHC.H(271112));
                configuration.UseOwnSslCertificate = !string.IsNullOrEmpty(useSslCustomCertificate) && useSslCustomCertificate == EHC.H(271076);

                var configSslCertificatePassword = multipartParams.GetParameterValue(EHC.H(271153));
                // The password is passed on every handled POST, whatever the parameter holds.
                configuration.SetSslCertificatePassword(configSslCertificatePassword);

                // Only the first uploaded file is used; a missing or empty file leaves the stored
                // certificate filename unchanged.
                FilePart file = multipartParams.Files.FirstOrDefault();

                if (file != null && file.Data.Length != 0) {
                    try {
                        var path = Path.Combine(pathHelper.SettingsRootDirectory, EHC.H(271192));
                        // File.Create overwrites any earlier certificate stored under the fixed
                        // name. The filename in the configuration is updated only after the copy
                        // succeeds.
                        using (var fileStream = File.Create(path)) {
                            file.Data.CopyTo(fileStream);
                        }

                        configuration.SslCertificateFilename = path;
                    }
                    catch (IOException e) {
                        failureMessage = EHC.H(271223) + pathHelper.SettingsRootDirectory + EHC.H(5395);
                        log.Error(failureMessage, e);
                    }
                    catch (UnauthorizedAccessException e) {
                        failureMessage = EHC.H(271413) + pathHelper.SettingsRootDirectory + EHC.H(5395);
                        log.Error(failureMessage, e);
                    }
                }

                // Nothing is saved to disk when the certificate write failed.
                if (string.IsNullOrEmpty(failureMessage)) {
                    successMessage = EHC.H(271601);

                    // If saving fails, both the success and the failure message stay set, and both
                    // reach the template.
                    if (!SaveConfiguration())
                        failureMessage = EHC.H(271763);
                }
            }

            #endregion

            var body = new SympholightCore.Templates.RestApiConfigurationTemplate(configuration.EnableRestHttp, configuration.EnableRestHttps, isNotMaster, configuration.UseOwnSslCertificate, configuration.SslCertificateFilename, configuration.SslCertificatePassword,
                    failureMessage, successMessage);

            body.PushIndent(EHC.H(270633));

            MenuResult response = new PageResult(Title, body.TransformText(), HttpStatusCode.OK, null);

            return new[] { response };
        }

        private bool SaveConfiguration() {
            try {
                // Same write as on the general settings page: the settings file is truncated or
                // created and rewritten as XML, and any exception becomes a logged warning and
                // false.
                using (var stream = new FileInfo(pathHelper.GetPath(RootPathKind.Settings, VersionedPath.Current, EHC.H(271937))).Open(System.IO.FileMode.Create, System.IO.FileAccess.Write, System.IO.FileShare.Read)) {
                    configuration.SaveToXml(stream);
                    return true;
                }
            }
            catch (System.Exception) {
                log.Warn(EHC.H(271970));
                return false;
            }
        }
    }
}
