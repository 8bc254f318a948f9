/*
 * Serves the start page for time settings. On POST it handles one of three actions named by
 * POST_ParamAction: changing the timezone index, setting the system clock, or storing an NTP
 * server and optionally syncing with it. Each action sets a status or error message. Configuration
 * changes are written to the shared SystemConfiguration.xml through SaveConfiguration. Every
 * request, POST or not, then renders a WelcomeTemplate with the current timezone, NTP server,
 * clock capability and messages, returned as one OK response.
 */
using SympholightCore.Http.Core;
using System;
using System.Collections.Specialized;
using System.Diagnostics;
using System.IO;
using System.Net;
using log4net;
using SympholightCore.AppHandler.Templates;
using Torverex.Base.Utils;
using Torverex.Contracts.Internal;

namespace SympholightCore.AppHandler
{
    internal sealed class WelcomeHandler : AppBaseHandler
    {
        private readonly ILog _logger = LogManager.GetLogger("SympholightCore", "WelcomeHandler");
        private readonly ISympholightConfigurationInternal _config;
        private readonly IPathHelper _pathHelper;
        private readonly IPlatformFeatures _platformFeatures;
        private readonly AppConfiguration.DateTimeProvider _dateTimeProvider;

        public WelcomeHandler(ISympholightConfigurationInternal config, IPathHelper pathHelper, IPlatformFeatures platformFeatures, AppConfiguration.DateTimeProvider dateTimeProvider)
        {
            _config = config;
            _pathHelper = pathHelper;
            _platformFeatures = platformFeatures;
            _dateTimeProvider = dateTimeProvider;
            Title = SystemStrings.WelcomeHandlerTitle;
            Uri = SystemStrings.WelcomeHandlerUri;
        }

        /// <summary> Returns the application name. </summary>
        public string Title { get; }
        /// <summary> Returns the unique application path. </summary>
        public string Uri { get; }
        public bool IsStartPage { get { return true; } }
        public HttpResponse[] ProcessRequest(HttpContext context, HttpClientKind clientInfo, string urlPath, bool isDefaultFile, NameValueCollection requestParams)
        {
            // Handle some POST actions, that are planned to be done in this page.
            string errorMessage = null;
            string statusMessage = null;
            // Only a POST with a known action changes anything. Unknown actions or a null
            // parameter collection fall through and just render the page.
            if (context.Request.HttpMethod == HttpMethod.Post)
            {
                switch (requestParams?["POST_ParamAction"])
                {
                    case "POST_ChangeTimezone":
                    {
                        // The index must parse and lie in -1..Count-1. For example, with 10
                        // timezones, 9 is accepted and 10 is rejected. An index of -1 is saved but
                        // skips the system timezone step below.
                        if (int.TryParse(requestParams["POST_Value"], out int newTimezoneIndex) && newTimezoneIndex >= -1 && newTimezoneIndex < _dateTimeProvider.Timezones.Count)
                        {
                            // The index is set in memory before saving, so a failed save still
                            // leaves the running configuration changed while the error is
                            // reported.
                            _config.TimezoneIndex = newTimezoneIndex;
                            if (SaveConfiguration())
                                statusMessage = SystemStrings.TimezoneChangedSuccessfully;
                            else
                                errorMessage = SystemStrings.CannotSaveConfiguration;

                            // This runs only on Unix with a non-negative index. The timezone's
                            // IANA id must be known and its zoneinfo file must exist before the
                            // lock file is written and the shell script is started with that path.
                            // Exceptions here are caught and ignored, so the page messages depend
                            // only on the save.
                            if (newTimezoneIndex >= 0 && Environment.OSVersion.Platform == PlatformID.Unix)
                            {
                                var timezone = _dateTimeProvider.Timezones[newTimezoneIndex];
                                if (_dateTimeProvider.IanaIds.TryGetValue(timezone, out var ianaId) && File.Exists(Path.Combine("/usr/share/zoneinfo", ianaId)))
                                {
                                    try
                                    {
                                        File.WriteAllText(Path.Combine(_pathHelper.CommonRootDirectory, "bin", "TimeZone.locked"), ianaId);
                                        Process.Start("/bin/bash", "/opt/mivonex/sympholight/TimeZone.linux.sh \"" + Path.Combine("/usr/share/zoneinfo", ianaId) + "\"");
                                    }
                                    catch (Exception) { }
                                }
                            }

                            // The log entry resolves the stored index to the timezone display name
                            // and adds the client address.
                            _logger.Info($"The user has changed the timezone via Web interface to {_dateTimeProvider.GetTimeZoneInfo(_config.TimezoneIndex).DisplayName} from IP {context.Request.RemoteEndPoint.Address}.");
                        }
                        else
                        {
                            errorMessage = SystemStrings.CannotChangeTimezone;
                        }
                        break;
                    }
                    case "POST_UpdateTime":
                    {
                        // All six fields must parse as integers. Range checks are left to the
                        // DateTime constructor, whose exception is caught below, so 31 February
                        // shows an exception message rather than the parse error.
                        if (int.TryParse(requestParams["POST_Date_Day"], out int newTimeDay) &&
                            int.TryParse(requestParams["POST_Date_Month"], out int newTimeMonth) &&
                            int.TryParse(requestParams["POST_Date_Year"], out int newTimeYear) &&
                            int.TryParse(requestParams["POST_Date_Hour"], out int newTimeHour) &&
                            int.TryParse(requestParams["POST_Date_Minute"], out int newTimeMinute) &&
                            int.TryParse(requestParams["POST_Date_Second"], out int newTimeSecond))
                        {
                            if (_platformFeatures.CanSetDateTime)
                            {
                                try
                                {
                                    DateTime newTime = new DateTime(newTimeYear, newTimeMonth, newTimeDay, newTimeHour,
                                        newTimeMinute, newTimeSecond, DateTimeKind.Unspecified);
                                    _platformFeatures.SetDateTime(newTime);
                                    statusMessage = SystemStrings.TimeSetSuccessfully;
                                    _logger.Info($"The user has manually set system time to {newTime} from IP {context.Request.RemoteEndPoint.Address}.");
                                }
                                catch (Exception ex)
                                {
                                    errorMessage = SystemStrings.ExceptionTemplate + ex.Message;
                                }
                            }
                            else
                            {
                                errorMessage = SystemStrings.CannotSetTime;
                            }
                        }
                        else
                        {
                            errorMessage = SystemStrings.CannotParseTime;
                        }
                        break;
                    }
                    case "POST_UpdateNtpServer":
                    {
                        // The value field has the same name as the action. A missing value becomes
                        // empty, which skips host validation and is accepted as the new server.
                        var newServer = requestParams["POST_UpdateNtpServer"] ?? string.Empty;
                        if (!string.IsNullOrEmpty(newServer))
                        {
                            // Only DNS names and IPv4 addresses pass. An IPv6 address such as ::1
                            // is rejected.
                            var result = System.Uri.CheckHostName(newServer);
                            if (result != UriHostNameType.Dns && result != UriHostNameType.IPv4)
                                errorMessage = SystemStrings.InvalidatePassedNtpServer;
                        }
                        if (errorMessage == null)
                        {
                            // The server is saved and applied only when it differs from the stored
                            // one. The save result is ignored here.
                            if (_config.NtpServer != newServer)
                            {
                                _config.NtpServer = newServer;
                                SaveConfiguration();
                                _platformFeatures.SetNtpServer(newServer);
                            }
                            statusMessage = SystemStrings.NtpServerSet;
                        }
                        // Syncing runs only when submit_add carries the sync button caption. The
                        // block above has already stored the server, so this repeated compare
                        // finds no change.
                        if (errorMessage == null && requestParams["submit_add"] == SystemStrings.SyncNowButton)
                        {
                            if (_config.NtpServer != newServer)
                            {
                                _config.NtpServer = newServer;
                                SaveConfiguration();
                                _platformFeatures.SetNtpServer(newServer);
                            }
                            // Success replaces the status message. Failure sets an error and
                            // leaves the earlier status message in place.
                            if (_platformFeatures.SynchronizeTimeWithNtpServer())
                            {
                                _logger.Info($"Manually set system time with NTP server {newServer}.");
                                statusMessage = $"Manually set system time with NTP server {newServer}.";
                            }
                            else
                            {
                                _logger.Warn($"Cannot synchronize system time with NTP server {newServer}.");
                                errorMessage = SystemStrings.SyncNowFailed;
                            }
                        }
                        break;
                    }

                }
            }
            // Generate a template.
            var templateData = new WelcomeTemplate(_dateTimeProvider, _config.TimezoneIndex, _platformFeatures.CanSetDateTime,
                _config.NtpServer, errorMessage, statusMessage);
            templateData.SetProductName(AppHandlerTemplates.ProductSympholight);
            var template = new HttpResponse(Title, templateData.Render(), HttpStatusCode.OK);
            return new[] { template };  // Then, return the result.
        }
        private bool SaveConfiguration()
        {
            try
            {
                // FileMode.Create truncates any existing file, and FileShare.Read lets readers
                // open it during the write. Any exception, including one from SaveToXml, logs a
                // warning and returns false.
                using (FileStream fs = new FileInfo(_pathHelper.GetPath(RootPathKind.Common, VersionedPath.SharedConfig, "SystemConfiguration.xml")).Open(FileMode.Create, FileAccess.Write, FileShare.Read))
                {
                    _config.SaveToXml(fs);
                    return true;
                }
            }
            catch (Exception)
            {
                _logger.Warn("Failed to save system configuration file.");
                return false;
            }
        }
    }
}
