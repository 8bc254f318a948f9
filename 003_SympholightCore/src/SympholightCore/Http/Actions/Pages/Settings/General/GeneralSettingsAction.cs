/*
 * Serves the general settings page through three POST paths and one render step. A POST whose url
 * ends with the binary suffix replaces the data-collection configuration with the raw request
 * body. Other POSTs whose url does not end with the parameter suffix either apply the general form
 * (name, engine rate, restore and identification switches, log retention, debug flags) or clear or
 * push the data-collection setup. Each change first updates the shared configuration in memory,
 * then SaveConfiguration rewrites the settings file; the engine's update interval takes the new
 * rate at once. The page is then rendered from the current configuration with any failure and
 * success message.
 */
using System;
using System.Collections.Specialized;
using System.Linq;
using System.Net;
using Torverex.Base;
using Torverex.Contracts;
using Torverex.Contracts.Internal;
using Torverex.Devices.DataCollection;
using Torverex.Devices.DeviceManagement;
using Torverex.OldRenderEngine.Engine.Core;
using HttpMultipartParser;
using log4net;
using SympholightCore.Http.Core;
using SympholightWebApi;
using System.IO;
using System.Text;
using Autofac.Features.Indexed;
using A;

namespace SympholightCore.Http.Actions.Pages.Settings.General
{
    internal sealed class GeneralSettingsAction : IMenuModule {
        
        private readonly ISympholightConfigurationInternal configuration;
        
        private readonly IPathHelper pathHelper;
        
        private readonly DevicesManager devices;
        
        private readonly EngineCore engine;
        
        private readonly IDataCollector dataCollector;
        
        private readonly Torverex.Devices.Arrangement.LayoutModel layoutModel;
        
        private readonly ILog log = LogManager.GetLogger(EHC.H(1108), EHC.H(270638));
        
        private readonly string title;
        
        private readonly string uri;
        
        public GeneralSettingsAction(ISympholightConfigurationInternal config, IPathHelper pathHelper, DevicesManager devices, EngineCore engine, IDataCollector dataCollector, Torverex.Devices.Arrangement.LayoutModel layoutModel) {
            this.configuration = config;
            this.pathHelper = pathHelper;
            this.devices = devices;
            this.engine = engine;
            this.dataCollector = dataCollector;
            this.layoutModel = layoutModel;

            this.title = EHC.H(273613);
            this.uri = EHC.H(272558);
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

            // Both suffix checks ignore case and use the invariant culture. A url ending with the
            // parameter suffix skips all POST handling here and only renders the page.
            var endsWithBinary = url.EndsWith(EHC.H(272202), true, System.Globalization.CultureInfo.InvariantCulture);
            var endsWithParams = url.EndsWith(EHC.H(177209), true, System.Globalization.CultureInfo.InvariantCulture);

            #region POST

            if (context.Request.HttpMethod == HttpMethod.Post && endsWithBinary && !endsWithParams) {
                byte[] contents = null;

                try {
                    using (var memoryStream = new MemoryStream()) {
                        // The body is read into memory with a limit of 128 * 1024 = 131072 bytes.
                        // When the read fails, contents stays null and the failure message stops
                        // the decode below.
                        if (!context.GetRequestContent(memoryStream, 128 * 1024, out string readError)) {
                            failureMessage = EHC.H(272225);
                        }
                        else {
                            contents = memoryStream.ToArray();
                        }
                    }
                }
                catch (Exception e) {
                    // Exceptions from reading are reported on the page with their message instead
                    // of being propagated.
                    failureMessage = EHC.H(272280) + e.Message;
                }

                if (failureMessage == null) {
                    // The body is decoded as UTF-8 text and stored as it is.
                    configuration.DataCollectionConfiguration = Encoding.UTF8.GetString(contents);

                    if (SaveConfiguration()) {
                        successMessage = EHC.H(272337);
                    }
                    else {
                        failureMessage = EHC.H(272396);
                    }
                }
            }
            else if (context.Request.HttpMethod == HttpMethod.Post && !endsWithParams) {
                // The general form is applied only when the action field carries this value;
                // otherwise the data-collection block below is checked.
                if (formData[EHC.H(269943)] == EHC.H(272558)) {
                    var configName = formData[EHC.H(272583)] ?? string.Empty;
                    var configEngineFps = formData[EHC.H(272604)];
                    var configProjectAutoRestore = formData[EHC.H(272623)];
                    var configEnableIdentification = formData[EHC.H(272654)];
                    var configLogRetention = formData[EHC.H(272711)];
                    var debugLogging = formData[EHC.H(272746)];
                    var debugEbus = formData[EHC.H(272775)];

                    // The rate must parse as an integer from 1 to 60 inclusive; "0", "61" or "abc"
                    // set the failure message, and nothing is stored.
                    if (!int.TryParse(configEngineFps, out var fps) || fps < 1 || fps > 60) {
                        failureMessage = EHC.H(272816);
                    }

                    // TryParse overwrites the 90, so a failed parse yields 0 and the failure
                    // below; any value of 1 or more is accepted, with no upper bound.
                    var logRetention = 90;

                    if (failureMessage == null) {
                        if (!int.TryParse(configLogRetention, out logRetention) || logRetention < 1) {
                            failureMessage = EHC.H(272939);
                        }
                    }

                    if (failureMessage == null) {
                        configuration.Name = configName;
                        // Checkbox fields count as on whenever they are present, whatever their
                        // value. Browsers do not send unchecked checkboxes, so those read null and
                        // switch the setting off.
                        configuration.IsAutoRestoreProjectEnabled = configProjectAutoRestore != null;
                        configuration.IsAutomaticNodeReplacementEnabled = configEnableIdentification != null;
                        configuration.MaximumLogFileAge = logRetention;
                        configuration.LogDebugToFile = debugLogging != null;
                        configuration.IsEbusDebuggingEnabled = debugEbus != null;

                        if (fps <= 0) {
                            fps = 30;
                        }
                        else if (fps > 60) {
                            fps = 60;
                        }

                        configuration.EngineFps = (byte) fps;
                        // Uses integer division: 30 fps gives 1000000 / 30 = 33333, and 60 fps
                        // gives 16666.
                        engine.UpdateInterval = (long) (1000000 / fps);

                        // Configuration and engine are already updated in memory, so a failed save
                        // leaves the running values changed but not written to disk.
                        if (SaveConfiguration()) {
                            successMessage = EHC.H(270180);
                        }
                        else {
                            failureMessage = EHC.H(270243);
                        }

                        log.Info(string.Format(EHC.H(273066), context.Request.RemoteEndPoint.Address));
                    }
                }

                if (formData[EHC.H(269943)] == EHC.H(273163)) {
                    if (formData[EHC.H(273204)] == EHC.H(273217)) {
                        // Setting the data-collection configuration to null and saving removes the
                        // stored custom configuration.
                        configuration.DataCollectionConfiguration = null;

                        if (SaveConfiguration()) {
                            successMessage = EHC.H(273260);
                        }
                        else {
                            failureMessage = EHC.H(273329);
                        }
                    }
                    else if (formData[EHC.H(273204)] == EHC.H(273513)) {
                        // Pushes the current layouts to the data collector; success is reported
                        // without checking any outcome.
                        dataCollector.PushConfiguration(layoutModel.Layouts);
                        successMessage = EHC.H(273542);
                    }
                }
            }

            #endregion

            // The page is built after all POST handling, so it shows the values just applied.
            var body = new DisplayRestModule(configuration.Name, configuration.EngineFps.ToString(), configuration.IsAutoRestoreProjectEnabled, configuration.IsAutomaticNodeReplacementEnabled, configuration.MaximumLogFileAge.ToString(), configuration.LogDebugToFile, configuration.IsEbusDebuggingEnabled,
                failureMessage, successMessage);

            body.PushIndent(EHC.H(270633));

            MenuResult response = new PageResult(Title, body.TransformText(), HttpStatusCode.OK, null);

            return new[] { response };
        }

        private bool SaveConfiguration() {
            try {
                // FileMode.Create truncates an existing settings file or creates a new one;
                // FileShare.Read lets readers open the file during the write.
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
