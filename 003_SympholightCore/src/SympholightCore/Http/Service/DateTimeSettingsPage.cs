using System;
using System.Collections.Specialized;
using System.IO;
using System.Net;

using Torverex.Contracts.Internal.Threading;
using Torverex.Base.Utils;
using Torverex.Contracts.Internal;
using log4net;
using SympholightCore.AppConfiguration;
using SympholightCore.Http.Core;
using A;

namespace SympholightCore.Http.Service
{
    /// <summary>
    /// Represents the time sync page
    /// </summary>
    internal sealed class DateTimeSettingsPage : IMenuModule
    {
        //------------------------------------------------------------------------
        // constants and fields
        private readonly ISympholightConfigurationInternal configuration;
        private readonly IPathHelper pathHelper;
        private readonly IPlatformFeatures platformFeatures;
        private readonly DateTimeProvider dateTimeProvider;
        private readonly ILog log = LogManager.GetLogger(EHC.H(1108), EHC.H(270638));
        private readonly string title;
        private readonly string uri;

        //------------------------------------------------------------------------
        // construction
        /// <summary>Initializes a new instance of the <see cref="DateTimeSettingsPage"/> class.</summary>
        /// <param name="configuration">The configuration object.</param>
        /// <param name="path">The path helper object.</param>
        /// <param name="platformFeatures">The platform features information provider.</param>
        /// <param name="dateTimeProvider">The date time provider.</param>
        public DateTimeSettingsPage(ISympholightConfigurationInternal configuration, IPathHelper path, IPlatformFeatures platformFeatures, DateTimeProvider dateTimeProvider)
        {
            this.configuration = configuration;
            this.pathHelper = path;
            this.platformFeatures = platformFeatures;
            this.dateTimeProvider = dateTimeProvider;
            
            this.title = EHC.H(283880);
            this.uri = EHC.H(283925);
        }

        //------------------------------------------------------------------------
        // properties
        /// <summary>Gets the title of the page.</summary>
        public string Title
        {
            get { return this.title; }
        }

        /// <summary>Gets the URI at which the page is served.</summary>
        public string Uri
        {
            get { return this.uri; }
        }

        /// <summary>Gets a value indicating whether the menu parses a POST body as form fields for this service.</summary>
        public bool ReadsFormData
        {
            get { return true; }
        }

        //------------------------------------------------------------------------
        // methods
        /// <summary>Serves the specified context.</summary>
        /// <param name="httpContext">The context.</param>
        /// <param name="sessionManager">The session manager.</param>
        /// <param name="lastSegment">The last segment.</param>
        /// <param name="isAuthenticated">if set to <c>true</c> [the client has a valid authentication token].</param>
        /// <param name="queryKeyValues">The query key values.</param>
        /// <returns>The pages to serve.</returns>
        public MenuResult[] GetPages(HttpContext httpContext, Menu sessionManager, string lastSegment, bool isAuthenticated, NameValueCollection queryKeyValues)
        {
            string errorMessage = null;
            string statusMessage = null;

            if (httpContext.Request.HttpMethod == HttpMethod.Post)
            {
                string actionKind = queryKeyValues == null ? null : queryKeyValues[EHC.H(269943)]; // "actionKind"
                if (actionKind != null)
                {
                    if (actionKind == EHC.H(282202)) // "timeZonePosted"
                    {
                        int timeZoneIndex;

                        // can the index be parsed?
                        if (!int.TryParse(queryKeyValues[EHC.H(282287)], out timeZoneIndex) ||
                            timeZoneIndex < -1 ||
                            timeZoneIndex >= this.dateTimeProvider.Timezones.Count)
                        {
                            errorMessage = EHC.H(282478); // "The requested timezone index is invalid."
                        }
                        else
                        {
                            // set timezone
                            this.configuration.TimezoneIndex = timeZoneIndex;

                            if (this.SaveConfiguration())
                            {
                                statusMessage = EHC.H(282304); // "Time zone successfully stored."
                            }
                            else
                            {
                                errorMessage = EHC.H(270243); // "Configuration cannot be saved"
                            }

                            this.log.Info(string.Format(EHC.H(282367), this.dateTimeProvider.GetTimeZoneInfo(this.configuration.TimezoneIndex).DisplayName, httpContext.Request.RemoteEndPoint.Address)); // "Timezone changed to '{0}' by: {1}"
                        }
                    }
                    else if (actionKind == EHC.H(282235)) // "dateTimePosted"
                    {
                        int day, month, year, hour, minute, second;
                        if (!int.TryParse(queryKeyValues[EHC.H(282557)], out day) ||
                            !int.TryParse(queryKeyValues[EHC.H(282580)], out month) ||
                            !int.TryParse(queryKeyValues[EHC.H(282607)], out year) ||
                            !int.TryParse(queryKeyValues[EHC.H(282632)], out hour) ||
                            !int.TryParse(queryKeyValues[EHC.H(282657)], out minute) ||
                            !int.TryParse(queryKeyValues[EHC.H(282686)], out second))
                        {
                            errorMessage = EHC.H(283077); // "The date or time you entered is malformed. Please correct your entry and try again.";
                        }
                        else
                        {
                            if (this.platformFeatures.CanSetDateTime)
                            {
                                try
                                {
                                    DateTime date = new DateTime(year, month, day, hour, minute, second, DateTimeKind.Unspecified);
                                    TimeZoneInfo tzInfo = this.dateTimeProvider.GetTimeZoneInfo(this.configuration.TimezoneIndex);
                                    this.platformFeatures.SetDateTime(TimeZoneInfo.ConvertTimeToUtc(date, tzInfo));
                                    statusMessage = EHC.H(282715); // "The clock on the Symphostat was set correctly."
                                    this.log.Info(string.Format(EHC.H(282788), date, httpContext.Request.RemoteEndPoint.Address)); // "Sympholight clock changed to '{0}' by {1}."
                                }
                                catch (Exception error)
                                {
                                    errorMessage = EHC.H(282913) + error.Message; // "The clock couldn't be set. Reason: "
                                }
                            }
                            else
                            {
                                errorMessage = EHC.H(282990); // "Setting the date/time is not supported on your hardware, or your system is missing critical components. Please contact your distributor for more information."
                            }
                        }
                    }
                    else if (actionKind == EHC.H(282268)) // "ntpPosted"
                    {
                        var ntpServer = queryKeyValues[EHC.H(282268)];
                        var ntpInterval = queryKeyValues[EHC.H(283160)];
                        
                        // validate data
                        System.UriHostNameType ntpserverType = System.Uri.CheckHostName(ntpServer);
                        if (ntpserverType != System.UriHostNameType.Dns && ntpserverType != System.UriHostNameType.IPv4)
                        {
                            errorMessage = EHC.H(283213); // "The specified NTP server could not be recognized as valid IP address or DNS hostname.";
                        }

                        int interval;
                        if (!int.TryParse(ntpInterval, out interval) || interval < 0)
                        {
                            errorMessage = EHC.H(283345); // "The specified NTP synchronisation interval could not be parsed as positive value in minutes.";
                        }

                        if (errorMessage == null)
                        {
                            // store values in the configuration
                            this.configuration.NtpServer = ntpServer;
                            this.configuration.NtpSynchronizationInterval = interval;
                            if (this.SaveConfiguration())
                            {
                                statusMessage = EHC.H(283505); // "The NTP server configuration has been updated successfully.";
                            }
                            else
                            {
                                errorMessage = EHC.H(270243); // "Configuration cannot be saved"
                            }
                        }

                        // sync now requested?
                        if (errorMessage == null && queryKeyValues[EHC.H(273204)] == EHC.H(283562)) // "sync"
                        {
                            // try the NTP synchronisation
                            if (this.platformFeatures.SynchronizeTimeWithNtpServer(this.configuration.NtpServer))
                            {
                                this.log.Info(EHC.H(283585) + ntpServer + EHC.H(5737)); // "This Sympholight synced its time with NTP server "
                                statusMessage = EHC.H(283585) + ntpServer + EHC.H(5737); // "This Sympholight synced its time with NTP server "
                            }
                            else
                            {
                                // could not sync
                                this.log.Warn(EHC.H(283696) + ntpServer + EHC.H(5737)); //  "This Sympholight **could not** sync its time with NTP server "
                                errorMessage = EHC.H(283789); // "The NTP server configuration has been saved, but the time could not be synchronized with the given time server."
                            }
                        }
                    }
                }
            }

            var pageContent = new DateTimeSettingsTemplate(this.dateTimeProvider, this.configuration.TimezoneIndex, this.platformFeatures.CanSetDateTime, this.configuration.NtpServer, errorMessage, statusMessage);
            pageContent.PushIndent(EHC.H(270633));

            // create the page
            var result = new PageResult(this.Title, pageContent.TransformText(), HttpStatusCode.OK, null);

            return new MenuResult[] { result };
        }

        //------------------------------------------------------------------------
        // methods
        private bool SaveConfiguration()
        {
            try
            {
                String file = this.pathHelper.GetPath(RootPathKind.LocalFolder, VersionedPath.SharedFile, EHC.H(271937)); // Sympholight.xml
                using (var stream = new FileInfo(file).Open(FileMode.Create, FileAccess.Write, FileShare.Read))
                {
                    this.configuration.SaveToXml(stream);
                    return true;
                }
            }
            catch (Exception)
            {
                this.log.Warn(EHC.H(271970)); // "Could not save configuration file (non fatal)."
                return false;
            }
        }
    }
}
