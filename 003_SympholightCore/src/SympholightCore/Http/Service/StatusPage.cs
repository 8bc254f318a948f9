/*
 * Builds a read-only status page for the device and changes no state. GetPages answers only the
 * module's root path. It reads the hardware variant, license level, engine state, uptime, device
 * runtime counters, temperatures checked against limits, the count of live interfaces, processor
 * and memory figures, data-collection counters and a banner message, and turns each into a display
 * string. All of these go in one call to a DeviceInformationTemplate, whose text becomes the
 * single page result. Values whose platform capability flag is off stay null and are still passed
 * to the template.
 */
using System;
using System.Collections.Specialized;
using System.Globalization;
using System.Net;

using Torverex.Base;
using SympholightCore.Backup;
using Torverex.Base.Protection;
using Torverex.Base.Utils;
using Torverex.Contracts.Internal;
using Torverex.Contracts.Internal.Controllers.Temperature;
using Torverex.Devices.DataCollection;
using Torverex.Devices.DeviceManagement;
using Torverex.Devices.Contracts.Internal.DeviceManagement;
using Torverex.Devices.ENet.Protocol;
using Torverex.OldRenderEngine.Engine.Core;
using SympholightCore.ENet.Management;
using SympholightCore.Http.Core;
using A;

namespace SympholightCore.Http.Service
{
    /// <summary>
    /// Represents the status page
    /// </summary>
    internal sealed class StatusPage : IMenuModule
    {
        //------------------------------------------------------------------------
        // constants and fields
        private readonly IProtectionService protectionService = IoC.Get<IProtectionService>();
        /// <summary>
        /// Flags value. GetPages matches it against exact flag combinations to name the hardware,
        /// and passes it to the temperature provider to pick the limits for this variant.
        /// </summary>
        private readonly SympholightHardwareBase hardware;
        private readonly IENetSympholightDataProvider dataProvider;
        private readonly IDevicesManager devicesManager;
        private readonly EngineCore engineCore;
        /// <summary>
        /// Used only as the temperature source: limit ranges and current maximum readings for the
        /// primary and secondary sensor locations.
        /// </summary>
        private readonly IControllerTemperatureProvider statusPageManager;
        private readonly IPlatformFeatures platformFeatures;
        private readonly IBackupManager backupManager;
        private readonly IDataCollector dataCollector;
        private readonly string title;
        private readonly string uri;

        //------------------------------------------------------------------------
        // construction
        /// <summary>Initializes a new instance of the <see cref="StatusPage"/> class.</summary>
        /// <param name="hardware">The sympholight hardware</param>
        /// <param name="dataProvider">The ENet data provider</param>
        /// <param name="devicesManager">The devices manager</param>
        /// <param name="engineCore">The engine</param>
        /// <param name="statusPageManager">The status page manager</param>
        /// <param name="platformFeatures">The platform features information provider</param>
        /// <param name="backupManager">The backup manager</param>
        /// <param name="dataCollector">The data collector</param>
        public StatusPage(SympholightHardwareBase hardware, IENetSympholightDataProvider dataProvider, IDevicesManager devicesManager, EngineCore engineCore, IControllerTemperatureProvider statusPageManager,
                   IPlatformFeatures platformFeatures, IBackupManager backupManager, IDataCollector dataCollector)
        {
            this.hardware = hardware;
            this.dataProvider = dataProvider;
            this.devicesManager = devicesManager;
            this.engineCore = engineCore;
            this.statusPageManager = statusPageManager;
            this.platformFeatures = platformFeatures;
            this.backupManager = backupManager;
            this.dataCollector = dataCollector;

            // Also used as the title of the returned page result.
            this.title = EHC.H(282150); // Symphostat status
            this.uri = EHC.H(282177); // /status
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
            get { return false; }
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
            // Any deeper sub-path returns null instead of a page, so only the module root or its
            // trailing slash produces the status page.
            if (!string.IsNullOrEmpty(lastSegment) && lastSegment != EHC.H(140743)) // "/"
            {
                return null;
            }

            // who am i
            string hardwareName = EHC.H(2819);
            // Exact matches only, with no default case. Any other flag combination, for example G3
            // with both DALI and ENET, keeps the initial name value.
            switch (this.hardware)
            {
            case SympholightHardwareBase.Rainbow:
                hardwareName = EHC.H(2443); // G2
                break;
            case SympholightHardwareBase.Rainbow | SympholightHardwareBase.Dali:
                hardwareName = EHC.H(2502); // G2|DALI
                break;
            case SympholightHardwareBase.Rainbow | SympholightHardwareBase.Enet:
                hardwareName = EHC.H(2523); // G2|ENET
                break;
            case SympholightHardwareBase.G3:
                hardwareName = EHC.H(2590); // G3
                break;
            case SympholightHardwareBase.G3 | SympholightHardwareBase.Dali:
                hardwareName = EHC.H(2639); // G3|DALI
                break;
            case SympholightHardwareBase.G3 | SympholightHardwareBase.Enet:
                hardwareName = EHC.H(2676); // G3|ENET
                break;
            case SympholightHardwareBase.Rainbow | SympholightHardwareBase.Dali | SympholightHardwareBase.Enet:
                hardwareName = EHC.H(2713);
                break;
            }

            string licenseInformation = string.Empty;
            // A license level not listed here leaves the text as string.Empty.
            switch (this.protectionService.LicenseLevel)
            {
            case LicenseLevel.Invalid:
                licenseInformation = EHC.H(109381); // Invalid license
                break;
            case LicenseLevel.Demo:
                licenseInformation = EHC.H(109406); // Demo
                break;
            case LicenseLevel.Standard:
                licenseInformation = EHC.H(109443); // Standard license
                break;
            case LicenseLevel.Premium:
                licenseInformation = EHC.H(109468); // Premium
                break;
            case LicenseLevel.Project:
                licenseInformation = EHC.H(109555); // Project license
                break;
            }

            // engine status
            string engineStatus = EHC.H(2819); // empty
            // The fps figure is read only in the Running case. A state outside these four cases
            // keeps the initial text.
            switch (this.engineCore.State)
            {
            case EngineState.NotInitialized:
                engineStatus = EHC.H(30496); // Not running
                break;
            case EngineState.Running:
                engineStatus = string.Format(EHC.H(280360), this.engineCore.Fps); // "Running ({0} fps)"
                break;
            case EngineState.Closed:
                engineStatus = EHC.H(30468); // Closed
                break;
            case EngineState.Open:
                engineStatus = EHC.H(280405); // Open
                break;
            }

            // The counter value is divided by 1000 and read as milliseconds, so it is treated as
            // microseconds. The custom format's %h shows only the hours within a day, so whole
            // days are prefixed separately. For example, 90,061,000,000 gives 1 day 1 h 1 min 1 s:
            // a day prefix followed by "1:01:01".
            var uptimeTimeSpan = TimeSpan.FromMilliseconds(HighResolutionCounter.MicrosValue / 1000.0);
            string upTime = (uptimeTimeSpan.Days > 0 ? string.Format(EHC.H(280422), uptimeTimeSpan.Days) : string.Empty) + uptimeTimeSpan.ToString(EHC.H(280443)); // "%h':'mm':'ss"

            // device stats
            string devicesRuntime = null;
            string dutyRuntime = null;
            string cycles = null;

            // Without device statistics support, all three strings stay null.
            if (this.platformFeatures.CanAccessDeviceStatistics)
            {
                TimeSpan devicesRuntimeSpan = TimeSpan.FromMinutes(this.platformFeatures.DeviceMinutes);
                // Stored in minutes and formatted without seconds. For example, 1,500 minutes is 1
                // day and 1 hour, so a day prefix is followed by "1:00".
                devicesRuntime = (devicesRuntimeSpan.Days > 0 ? string.Format(EHC.H(280422), devicesRuntimeSpan.Days) : string.Empty) + devicesRuntimeSpan.ToString(EHC.H(280464)); // "%h':'mm"

                // A duty time of zero leaves dutyRuntime null rather than showing a zero time.
                if (this.platformFeatures.DeviceDutyMinutes != 0)
                {
                    TimeSpan dutyRuntimeSpan = TimeSpan.FromMinutes(this.platformFeatures.DeviceDutyMinutes);
                    dutyRuntime = (dutyRuntimeSpan.Days > 0 ? string.Format(EHC.H(280422), dutyRuntimeSpan.Days) : string.Empty) + dutyRuntimeSpan.ToString(EHC.H(280464)); // "%h':'mm"
                }

                cycles = this.platformFeatures.PowerCycles.ToString(CultureInfo.InvariantCulture);
            }

            // temperatures
            Tuple<double, double> unlockedRange = this.statusPageManager.GetTemperatureRange(this.hardware, TemperatureSensorLocation.Primary);
            Tuple<double, double> lockedRange = this.statusPageManager.GetTemperatureRange(this.hardware, TemperatureSensorLocation.Secondary);

            // Limits are whole milli-degrees Celsius, and the cast truncates. For example, a range
            // of 5.0 to 60.0 becomes 5000 to 60000. A null range leaves both limits at 0, but
            // those zeros are never compared, because the eligibility check needs a range.
            var unlockedLimits = new ENetTemperature { MinValue = unlockedRange != null ? (int)(unlockedRange.Item1 * 1000) : 0, MaxValue = unlockedRange != null ? (int)(unlockedRange.Item2 * 1000) : 0, Prefix = ENetPrefix.Milli, Unit = ENetUnit.Celsius };
            var lockedLimits = new ENetTemperature { MinValue = lockedRange != null ? (int)(lockedRange.Item1 * 1000) : 0, MaxValue = lockedRange != null ? (int)(lockedRange.Item2 * 1000) : 0, Prefix = ENetPrefix.Milli, Unit = ENetUnit.Celsius };

            double tempUnlockedValue = this.statusPageManager.GetMaximumTemperature(TemperatureSensorLocation.Primary);
            double tempLockedValue = this.statusPageManager.GetMaximumTemperature(TemperatureSensorLocation.Secondary);
            
            string tempUnlockedStatus = null;
            string tempLockedStatus = null;
            bool eligibleForStandbyUnlocked = false;
            bool eligibleForStandbyLocked = false;

            // A NaN reading counts as no reading: the status stays null and the standby flag stays
            // false.
            if (!double.IsNaN(tempUnlockedValue))
            {
                // The reading is rounded, not truncated, before the comparison. For example,
                // 61.2345 becomes 61235.
                unlockedLimits.Value = (int)Math.Round(tempUnlockedValue * 1000);
                if (unlockedRange != null)
                {
                    tempUnlockedStatus = unlockedLimits.ToString();
                    // True when the reading falls outside the range, at either end. With the 5000
                    // to 60000 limits, 61235 gives true.
                    eligibleForStandbyUnlocked = unlockedLimits.Value < unlockedLimits.MinValue || unlockedLimits.Value > unlockedLimits.MaxValue;
                }
                else
                {
                    // With no range available, only the reading is formatted, without limits.
                    tempUnlockedStatus = unlockedLimits.GetTemperatureString(unlockedLimits.Value);
                }
            }

            // Same handling as the primary sensor, using the secondary range and reading.
            if (!double.IsNaN(tempLockedValue))
            {
                lockedLimits.Value = (int)Math.Round(tempLockedValue * 1000);
                if (lockedRange != null)
                {
                    tempLockedStatus = lockedLimits.ToString();
                    eligibleForStandbyLocked = lockedLimits.Value < lockedLimits.MinValue || lockedLimits.Value > lockedLimits.MaxValue;
                }
                else
                {
                    tempLockedStatus = lockedLimits.GetTemperatureString(lockedLimits.Value);
                }
            }

            // devices
            IManagedInterface[] managedInterfaces = this.devicesManager.GetInterfaces();
            int enabledInterfaces = 0;

            // Only interfaces with a live device attached are counted. Interfaces without one
            // still appear in the array.
            for (int i = 0; i < managedInterfaces.Length; i++)
            {
                if (managedInterfaces[i].LiveDevice != null)
                {
                    enabledInterfaces++;
                }
            }

            // processor load
            string processorLoad = null;

            if (this.platformFeatures.CanGetProcessorLoad)
            {
                processorLoad = string.Format(EHC.H(280477), this.platformFeatures.GetProcessorLoad());

                // Core count and clock speed are appended only when both capabilities are present.
                // Otherwise the load figure is shown alone.
                if (this.platformFeatures.CanGetProcessorCores && this.platformFeatures.CanGetProcessorSpeed)
                {
                    processorLoad += string.Format(EHC.H(280486), this.platformFeatures.GetProcessorCores(), this.platformFeatures.GetProcessorSpeedMHz());
                }
            }

            // memory info
            string memoryInfo = null;

            if (this.platformFeatures.CanGetMemoryFree && this.platformFeatures.CanGetMemoryTotal)
            {
                uint totalMemory = this.platformFeatures.GetTotalMemory();
                // Used memory is total minus free. Both figures are read only when both
                // capabilities are available.
                memoryInfo = string.Format(EHC.H(280565), totalMemory - this.platformFeatures.GetFreeMemory(), totalMemory);
            }

            // connection info
            string packageStatus = string.Format(EHC.H(280608), this.dataCollector.DataSetsCollected, this.dataCollector.DataSetsTransferred);
            // Falls back to the fixed text when there is no target or when the target returns a
            // null status.
            string connectionStatus = this.dataCollector.Target?.GetConnectionStatus() ?? EHC.H(280723); // File dump only!
            
            string errorShow = null;

            // The error state takes precedence over the login prompt. Which error text is shown
            // depends on the engine's UnloadShowOnError setting. An authenticated client with no
            // error gets a null banner.
            if (this.platformFeatures.IsInErrorState)
            {
                errorShow = this.engineCore.UnloadShowOnError ? EHC.H(281356) : EHC.H(280752);
                // "An error occured. Release the sympholight to clear this error? To unload the current state only, release while holding the CTRL key."
                // "An error occured, but a state could not be loaded"
            }
            else if (!isAuthenticated)
            {
                errorShow = EHC.H(281886); // Login to unlock additional functionality
            }
            
            // DMX mute?
            bool isMuted = this.devicesManager.IsMuted;

            // generate the page
            var status = new SympholightCore.Templates.DeviceInformationTemplate(
                this.dataProvider.LocalName,
                hardwareName,
                ContentManager.VersionString,
                licenseInformation,
                isMuted,
                engineStatus,
                upTime,
                devicesRuntime,
                dutyRuntime,
                cycles,
                tempUnlockedStatus,
                eligibleForStandbyUnlocked,
                tempLockedStatus,
                eligibleForStandbyLocked,
                enabledInterfaces.ToString(),
                processorLoad,
                memoryInfo,
                this.dataProvider.LateDatagrams.ToString(),
                this.backupManager.GetStatusString(),
                packageStatus,
                connectionStatus,
                errorShow);

            // The indent is pushed before TransformText so that it applies to the generated text.
            status.PushIndent(EHC.H(270633)); // "\r\n"

            var result = new PageResult(this.Title, status.TransformText(), HttpStatusCode.OK, null);

            return new MenuResult[] { result };
        }
    }
}
