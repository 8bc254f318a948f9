/*
 * Builds the device information page on every request. It gathers the hardware model, license
 * level, dongle features, engine state, uptime, device statistics, temperature readings, live
 * device count, processor and memory load, data collection and backup status. All of these become
 * strings passed to an InformationTemplate, and the rendered result is returned as a single OK
 * response. The injected services are kept read-only from construction. The two dongle access
 * services are looked up in the IoC container and left null if the lookup throws, and each request
 * uses whichever one is present. Nothing is cached, so each call reads live values.
 */
using SympholightCore.Http.Core;
using System;
using System.Collections.Specialized;
using System.Net;
using Torverex.Base.Protection;
using Torverex.Base.Protection.Pic;
using Torverex.Base.Utils;
using Torverex.Base;
using Torverex.Contracts.Internal;
using Torverex.Contracts.Internal.Controllers.Temperature;
using SympholightCore.Backup;
using System.Reflection;
using Torverex.Contracts.Internal.Engine;
using System.Globalization;
using Torverex.Devices.Interfaces.Protocols.ENet.Management;
using Torverex.Devices.Contracts.Internal.DeviceManagement;
using Torverex.Devices.ENet.Protocol;
using SympholightCore.Http.Helpers;
using Torverex.Devices.DataCollection;
using SympholightCore.AppHandler.Templates;
using Torverex.Content.Model;
using Torverex.Devices;

namespace SympholightCore.AppHandler
{
    internal sealed class InformationHandler : AppBaseHandler
    {
        private readonly SympholightHardwareBase _hardwareBase;
        private readonly IENetSympholightDataProvider _ethernetDataProvider;
        private readonly IDevicesManager _devicesManager;
        private readonly IEngineCoreInternal _engineCore;
        private readonly IControllerTemperatureProvider _temperaturesProvider;
        private readonly IPlatformFeatures _platformFeatures;
        private readonly IBackupManager _backupManager;
        private readonly IDataCollector _dataCollector;
        private readonly IHaspExtendedAccess _haspExtendedAccess;
        private readonly IPicExtendedAccess _picExtendedAccess;
        /// <summary>
        /// Resolved from the IoC container when the object is created, before the constructor body
        /// runs. Unlike the two dongle services, any exception from this lookup is not caught here.
        /// </summary>
        private readonly ILicenseInformation _licenseInformation = IoC.Get<ILicenseInformation>();

        /// <summary>
        /// Stores the injected services as given and fixes Title and Uri from system strings. The
        /// optional dongle services are then fetched from the container.
        /// </summary>
        public InformationHandler(SympholightHardwareBase hardwareBase, IENetSympholightDataProvider ethernetDataProvider, IDevicesManager devicesManager,
            IEngineCoreInternal engineCore, IControllerTemperatureProvider temperaturesProvider, IPlatformFeatures platformFeatures,
            IBackupManager backupManager, IDataCollector dataCollector)
        {
            _hardwareBase = hardwareBase;
            _ethernetDataProvider = ethernetDataProvider;
            _devicesManager = devicesManager;
            _engineCore = engineCore;
            _temperaturesProvider = temperaturesProvider;
            _platformFeatures = platformFeatures;
            _backupManager = backupManager;
            _dataCollector = dataCollector;
            Title = SystemStrings.InformationHandlerTitle;
            Uri = SystemStrings.InformationHandlerUri;
            // Each dongle service is optional. Any exception from the container leaves its field
            // null, and ProcessRequest then skips that branch.
            try
            {
                _haspExtendedAccess = IoC.Get<IHaspExtendedAccess>();
            }
            catch (Exception)
            {
                _haspExtendedAccess = null;
            }
            try
            {
                _picExtendedAccess = IoC.Get<IPicExtendedAccess>();
            }
            catch (Exception)
            {
                _picExtendedAccess = null;
            }
        }

        /// <summary> Returns the application name. </summary>
        public string Title { get; }
        /// <summary> Returns the unique application path. </summary>
        public string Uri { get; }
        public bool IsStartPage { get { return false; } }
        public HttpResponse[] ProcessRequest(HttpContext context, HttpClientKind clientInfo, string urlPath, bool isDefaultFile, NameValueCollection requestParams)
        {
            // If path points to anything else, this handler should not be called.
            if (!string.IsNullOrEmpty(urlPath) && urlPath != "api")
                return null;
            // Any hardware base not listed below keeps the no-model string.
            string modelTypeString = SystemStrings.Template_Information_NoModelType;
            switch (_hardwareBase)
            {
                case SympholightHardwareBase.SystemL040:
                    modelTypeString = SystemStrings.Template_Information_ModelTypeL040;
                    break;
                case SympholightHardwareBase.SystemL120:
                    modelTypeString = SystemStrings.Template_Information_ModelTypeL120;
                    break;
                case SympholightHardwareBase.SystemL240:
                    modelTypeString = SystemStrings.Template_Information_ModelTypeL240;
                    break;
                case SympholightHardwareBase.StandaloneL040:
                    modelTypeString = SystemStrings.Template_Information_ModelTypeStandaloneL040;
                    break;
                case SympholightHardwareBase.StandaloneL120:
                    modelTypeString = SystemStrings.Template_Information_ModelTypeStandaloneL120;
                    break;
                case SympholightHardwareBase.StandaloneL240:
                    modelTypeString = SystemStrings.Template_Information_ModelTypeStandaloneL240;
                    break;
                case SympholightHardwareBase.PC:
                    modelTypeString = SystemStrings.Template_Information_ModelTypePc;
                    break;
            }
            // Get some parameters
            string licenseString = string.Empty;
            // A license level not listed below leaves the license string empty.
            switch (_licenseInformation.LicenseLevel)
            {
                case LicenseLevel.BasicNetwork:
                    licenseString = SystemStrings.Template_Information_LicenseBasicNetwork;
                    break;
                case LicenseLevel.Network:
                    licenseString = SystemStrings.Template_Information_LicenseNetwork;
                    break;
                case LicenseLevel.NetworkWithStatistics:
                    licenseString = SystemStrings.Template_Information_LicenseNetworkWithStats;
                    break;
                case LicenseLevel.NetworkWithStatisticsAndLANPresence:
                    licenseString = SystemStrings.Template_Information_LicenseNetworkWithLanPresence;
                    break;
                case LicenseLevel.Professional:
                    licenseString = SystemStrings.Template_Information_LicenseProfessional;
                    break;
            }
            // If neither dongle service was resolved, these stay at 0 and empty and go to the
            // template as such.
            int licenseStatus = 0;
            string currentFeatures = "";
            // The HASP service takes precedence when both are resolved. The PIC service is used
            // only when the HASP field is null.
            if (_haspExtendedAccess != null)
            {
                // The return value is discarded. The call is made on every request, before
                // GetCurrentInformation.
                _haspExtendedAccess.GetDongleId();
                // On success the status reported by the dongle is raised by 2, so a reported 1
                // becomes 3. On failure it is forced to 0. The other out values are not used.
                if (_haspExtendedAccess.GetCurrentInformation(out bool canManageLicense, out bool mustRestart, out int year, out int week, out int day, out licenseStatus, out ulong features))
                    licenseStatus += 2;
                else
                    licenseStatus = 0;
                // Features are decoded from the raw bitmask even when GetCurrentInformation
                // returned false, using whatever value the call assigned to features.
                currentFeatures = (new DongleFeatures(features)).GetCurrentFeaturesText("[[BL_FID_LABEL]]", SystemStrings.Template_Information_NoLicenseFeatures_UnknownDongleDescription);
            }
            else if (_picExtendedAccess != null)
            {
                // Unlike the HASP branch, the status here is used exactly as returned, with no
                // offset and no success check.
                _picExtendedAccess.GetCurrentInformation(out int _, out licenseStatus, out ulong features);
                currentFeatures = (new DongleFeatures(features)).GetCurrentFeaturesText("[[BL_FID_LABEL]]", SystemStrings.Template_Information_NoLicenseFeatures_UnknownDongleDescription);
            }
            string stateString = "";
            // Engine states not listed leave the caption empty. Only content mode formats the
            // engine's frame rate into its caption.
            switch (_engineCore.State)
            {
                case EngineState.ShowMode:
                    stateString = SystemStrings.EngineStateInShowModeCaption;
                    break;
                case EngineState.ContentMode:
                    stateString = string.Format(SystemStrings.EngineStateInContentModeCaption, _engineCore.Fps);
                    break;
                case EngineState.Transition:
                    stateString = SystemStrings.EngineStateInTransitionCaption;
                    break;
                case EngineState.Paused:
                    stateString = SystemStrings.EngineStateInPausedCaption;
                    break;
            }
            // Microseconds divided by 1000 gives milliseconds. For example, 90,061,000,000 µs
            // gives 90,061,000 ms, which is 1 day, 1 hour, 1 minute and 1 second.
            TimeSpan sytemUptime = TimeSpan.FromMilliseconds(HighResolutionCounter.Microseconds / 1000d);
            // The day format is prepended only when at least one whole day has passed, and the
            // TimeSpan format string renders the rest. In the example above, the day format
            // receives 1 and the uptime format renders the same span.
            string sytemUptimeString = (sytemUptime.Days > 0 ? string.Format(SystemStrings.StatisticsDayFormat, sytemUptime.Days) : string.Empty) +
                                    sytemUptime.ToString(SystemStrings.StatisticsUptimeFormat);
            // All three stay null when device statistics can't be read, and the template receives
            // null for them.
            string deviceRunningTimeString = null, deviceDutyCycleTimeString = null, powerCyclesString = null;
            if (_platformFeatures.CanAccessDeviceStatistics)
            {
                // DeviceMinutes is read as minutes. For example, 1500 minutes is 25 hours, so Days
                // is 1 and the day prefix is added.
                TimeSpan deviceRunningTime = TimeSpan.FromMinutes(_platformFeatures.DeviceMinutes);
                deviceRunningTimeString = (deviceRunningTime.Days > 0 ? string.Format(SystemStrings.StatisticsDayFormat, deviceRunningTime.Days) : string.Empty) +
                                    deviceRunningTime.ToString(SystemStrings.StatisticsUptimeSimpleFormat);
                // A duty time of exactly zero leaves its string null instead of rendering a zero
                // span.
                if (_platformFeatures.DeviceDutyMinutes != 0)
                {
                    TimeSpan deviceDutyCycleTime = TimeSpan.FromMinutes(_platformFeatures.DeviceDutyMinutes);
                    deviceDutyCycleTimeString = (deviceDutyCycleTime.Days > 0 ? string.Format(SystemStrings.StatisticsDayFormat, deviceDutyCycleTime.Days) : string.Empty) +
                                    deviceDutyCycleTime.ToString(SystemStrings.StatisticsUptimeSimpleFormat);
                }
                // Invariant culture keeps the text independent of the server's current culture.
                powerCyclesString = _platformFeatures.PowerCycles.ToString(CultureInfo.InvariantCulture);
            }
            // A range is looked up per hardware base and sensor location and may be null. Item1 is
            // used as the minimum and Item2 as the maximum.
            var lastTemp1Range = _temperaturesProvider.GetTemperatureRange(_hardwareBase, TemperatureSensorLocation.Inner);
            var lastTemp2Range = _temperaturesProvider.GetTemperatureRange(_hardwareBase, TemperatureSensorLocation.Outer);
            // Ranges and readings are both scaled by 100 to integers, so comparisons use the same
            // units; for example 45.3 becomes 4530.
            var lastTemp1A = new ENetTemperature
            {
                MinValue = lastTemp1Range != null ? (int)(lastTemp1Range.Item1 * 100) : 0,
                MaxValue = lastTemp1Range != null ? (int)(lastTemp1Range.Item2 * 100) : 0,
                Prefix = ENetPrefix.Centi,
                Unit = ENetUnit.Celsius
            };
            // Built the same way as the inner-sensor object. A null range gives a minimum and
            // maximum of 0.
            var lastTemp2A = new ENetTemperature
            {
                MinValue = lastTemp2Range != null ? (int)(lastTemp2Range.Item1 * 100) : 0,
                MaxValue = lastTemp2Range != null ? (int)(lastTemp2Range.Item2 * 100) : 0,
                Prefix = ENetPrefix.Centi,
                Unit = ENetUnit.Celsius
            };
            // The provider's maximum reading is used for each sensor. NaN means there is no
            // reading, which leaves that sensor's string null and its warning false.
            double lastTemp1 = _temperaturesProvider.GetMaximumTemperature(TemperatureSensorLocation.Inner);
            double lastTemp2 = _temperaturesProvider.GetMaximumTemperature(TemperatureSensorLocation.Outer);
            string lastTemp1String = null;
            string lastTemp2String = null;
            bool lastTemp1Warning = false;
            bool lastTemp2Warning = false;
            if (!double.IsNaN(lastTemp1))
            {
                // The reading is rounded to the nearest hundredth, so 45.678 becomes 4568. The
                // range limits above are truncated by the int cast instead.
                lastTemp1A.Value = (int)Math.Round(lastTemp1 * 100);
                if (lastTemp1Range != null)
                {
                    // With a range, the object's own ToString renders the text, and a warning is
                    // raised only when the reading lies strictly outside min..max. For a range of
                    // 20.0..60.0 stored as 2000..6000, a reading of 61.25 gives 6125 and a
                    // warning, while exactly 6000 gives none.
                    lastTemp1String = lastTemp1A.ToString();
                    lastTemp1Warning = lastTemp1A.Value < lastTemp1A.MinValue || lastTemp1A.Value > lastTemp1A.MaxValue;
                }
                else
                {
                    // Without a range no warning is possible, and only the value itself is
                    // formatted.
                    lastTemp1String = lastTemp1A.GetTemperatureString(lastTemp1A.Value);
                }
            }
            // Same handling as the inner sensor, applied to the outer one with its own range.
            if (!double.IsNaN(lastTemp2))
            {
                lastTemp2A.Value = (int)Math.Round(lastTemp2 * 100);
                if (lastTemp2Range != null)
                {
                    lastTemp2String = lastTemp2A.ToString();
                    lastTemp2Warning = lastTemp2A.Value < lastTemp2A.MinValue || lastTemp2A.Value > lastTemp2A.MaxValue;
                }
                else
                {
                    lastTemp2String = lastTemp2A.GetTemperatureString(lastTemp2A.Value);
                }
            }
            var interfaces = _devicesManager.GetInterfaces();
            int liveDevicesCount = 0;
            // Counts interfaces whose LiveDevice is set, so each interface adds at most one to the
            // total.
            for (int i = 0; i < interfaces.Length; i++)
            {
                if (interfaces[i].LiveDevice != null)
                    liveDevicesCount++;
            }
            string processorLoadString = null;
            if (_platformFeatures.CanGetProcessorLoad)
            {
                // Core count and clock speed are appended only when both can be read. Otherwise
                // only the load is shown.
                processorLoadString = string.Format(SystemStrings.StatisticsProcessorLoadFormat, _platformFeatures.GetProcessorLoad());
                if (_platformFeatures.CanGetProcessorCores && _platformFeatures.CanGetProcessorSpeed)
                    processorLoadString += string.Format(SystemStrings.StatisticsProcessorDetailsFormat, _platformFeatures.GetProcessorCores(), _platformFeatures.GetProcessorSpeedMHz());
            }
            string memoryLoadString = null;
            if (_platformFeatures.CanGetMemoryFree && _platformFeatures.CanGetMemoryTotal)
            {
                uint totalMemory = _platformFeatures.GetTotalMemory();
                // Used memory is derived as total minus free, in whatever unit the platform
                // returns.
                memoryLoadString = string.Format(SystemStrings.StatisticsMemoryLoadFormat, totalMemory - _platformFeatures.GetFreeMemory(), totalMemory);
            }
            var dataString = string.Format(SystemStrings.StatisticsCollectedDataSetsFormat, _dataCollector.DataSetsCollected, _dataCollector.DataSetsTransferred);
            // When no collector target is set, the not-configured caption replaces the connection
            // status.
            string backupStatusString = _dataCollector.Target?.GetConnectionStatus() ?? SystemStrings.StatisticsConnectionStatusNotConfigured;
            string errorState = null;
            // A platform error state takes precedence. Otherwise, a request that did not reach the
            // default file is reported as a manually started show.
            if (_platformFeatures.IsInErrorState)
            {
                // The caption depends on whether the engine unloads the show on error.
                errorState = _engineCore.UnloadShowOnError ? SystemStrings.EngineStateError_ShowUnloaded : SystemStrings.EngineStateError_ShowActive;
            }
            else if (!isDefaultFile)
            {
                errorState = SystemStrings.EngineStateManuallyStartedShow;
            }
            bool muted = _devicesManager.IsMuted;
            // Arguments are positional, so their order must match the InformationTemplate
            // constructor. Strings for data that wasn't available are passed as null.
            var templateData = new InformationTemplate(
                _ethernetDataProvider.LocalName,
                modelTypeString,
                AssemblyVersions.Library,
                licenseString,
                muted,
                stateString,
                sytemUptimeString,
                deviceRunningTimeString,
                deviceDutyCycleTimeString,
                powerCyclesString,
                lastTemp1String,
                lastTemp1Warning,
                lastTemp2String,
                lastTemp2Warning,
                liveDevicesCount.ToString(),
                processorLoadString,
                memoryLoadString,
                _ethernetDataProvider.LateDatagrams.ToString(),
                _backupManager.GetStatusString(),
                dataString,
                backupStatusString,
                licenseStatus,
                currentFeatures,
                errorState);
            templateData.SetProductName(AppHandlerTemplates.ProductSympholight);
            // The rendered template text is wrapped with the handler title and status 200.
            var template = new HttpResponse(Title, templateData.Render(), HttpStatusCode.OK);
            return new[] { template };  // Then, return the result.
        }
    }
}
