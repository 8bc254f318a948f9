/*
 * Builds the device information settings page, optionally preparing a firmware action first. On a
 * POST it may choose a firmware reset or a forced firmware update for one managed interface. It
 * then lists every interface from the devices manager with status, name, type, software version,
 * temperature, addresses and firmware-update flags. The chosen operation is not run here: it is
 * wrapped in a lambda and handed to PageResult with the rendered page, and its result message goes
 * into DeviceListPage. Per-device details come from the live device's configuration properties,
 * which are read differently for ENet1, ENet2Legacy and ENet2Sympl devices.
 */
using System;
using System.Collections.Specialized;
using System.Net;
using Torverex.Base;
using Torverex.Devices.Contracts.Internal.DeviceManagement;
using Torverex.Devices.Contracts.Internal.Interfaces.Protocols.ENet.Management;
using Torverex.Devices.DeviceManagement;
using Torverex.Devices.ENet.Management;
using Torverex.Devices.ENet.Protocol;
using Torverex.Devices.Interfaces.Protocols.ENet.Management;
using SympholightCore.Http.Core;
using log4net;
using A;

namespace SympholightCore.Http.Actions.Pages.Settings.DeviceInformation
{
    internal sealed class DeviceInformationAction : IMenuModule
    {
        private readonly DevicesManager devicesManager;
        private readonly string title;
        private readonly string uri;
        public DeviceInformationAction(DevicesManager driver)
        {
            this.devicesManager = driver;

            // Title and Uri are fixed when the module is constructed and are returned unchanged by
            // the properties below.
            this.title = EHC.H(271032);
            this.uri = EHC.H(141768);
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
            // Only an empty url or the single accepted sub-path is served; any other url gets null
            // instead of a page array.
            if (!string.IsNullOrEmpty(url) && url != EHC.H(140743))
            {
                return null;
            }

            // Both the POST target lookup and the row loop below use this one array.
            var interfaces = devicesManager.GetInterfaces();

            string operationResultMessage = null;
            Action operation = null;

            if (context.Request.HttpMethod == HttpMethod.Post) {
                // Both flags read the same form field. A POST with neither value, or with an empty
                // device key, leaves operation and the result message null.
                bool isResetFirmware = formData[EHC.H(270682)] == EHC.H(270699);
                bool isForceFirmware = formData[EHC.H(270682)] == EHC.H(270710);
                var deviceKey = formData[EHC.H(270739)];

                if ((isResetFirmware || isForceFirmware) && !string.IsNullOrEmpty(deviceKey)) {
                    // The loop does not stop at the first match. Every interface whose live device
                    // is a managed ENet interface with the posted identifier overwrites operation
                    // and message, so the last match wins.
                    for (var i = 0; i < interfaces.Length; i++)
                    {
                        var isNeededInterface = interfaces[i].LiveDevice as IManagedENetInterface;

                        if (interfaces[i].LiveDevice != null && isNeededInterface != null && deviceKey.Equals(interfaces[i].LiveDevice.GetIdentifierString())) {
                            string deviceName = interfaces[i].DisplayName;

                            if (string.IsNullOrEmpty(deviceName)) {
                                // An empty DisplayName is replaced with the same fallback text
                                // used for the row names below.
                                deviceName = EHC.H(270756);
                            }

                            if (isResetFirmware) {
                                // The lambda captures the matched interface; nothing is sent to
                                // the device in this method.
                                operation = () => isNeededInterface.ResetDevice();
                                operationResultMessage = EHC.H(270779) + deviceName + EHC.H(5737); 
                            }
                            else {
                                operation = () => isNeededInterface.UpdateFirmware(null, false, true);
                                operationResultMessage = EHC.H(270854) + deviceName + EHC.H(5737); 
                            }
                        }
                    }
                }
            }

            var body = new DeviceListPage(operationResultMessage);

            for (var i = 0; i < interfaces.Length; i++)
            {
                var liveDevice = interfaces[i].LiveDevice;

                // Status starts with the fallback text. If the interface is online and available,
                // it picks one of two texts by IsShowElement; online but unavailable gets the
                // EHC.H(270978) text. The runlevel checks below can still override any of these,
                // including for an offline interface.
                string status = EHC.H(270949);

                if (interfaces[i].IsOnline) {
                    if (interfaces[i].IsAvailable) {
                        status = interfaces[i].IsShowElement ? EHC.H(270969) : EHC.H(270958);
                    }
                    else {
                        status = EHC.H(270978);
                    }
                }

                string name = interfaces[i].DisplayName;

                if (string.IsNullOrEmpty(name)) {
                    name = EHC.H(270756);
                }

                string type = interfaces[i].DeviceType.DisplayName;

                string version = null;
                string temperature = null;
                var isTemperatureCorrect = false;

                ENetTemperature temperatureObject = null;

                IPAddress ipAddress = null;
                IPAddress addressToDevice = null;

                // Interfaces without a live device keep null version, temperature and addresses.
                if (liveDevice != null) {
                    switch (liveDevice.DeviceType) {
                        case LiveDeviceType.ENet1:
                            version = liveDevice.DeviceConfiguration.GetPropertyValueOrDefault<string>(ENet1DeviceConfiguration.SoftwareVersionProperty, null);
                            ipAddress = liveDevice.DeviceConfiguration.GetPropertyValueOrDefault<IPAddress>(ENet1DeviceConfiguration.IpAddressProperty, null);
                            break;

                        case LiveDeviceType.ENet2Legacy:
                            // ENet2 variants store the version as a VersionNo, and VersionNo.Empty
                            // leaves version null; the ENet1 branch reads it directly as a string.
                            var versionLegacy = liveDevice.DeviceConfiguration.GetPropertyValueOrDefault<VersionNo>(ENet2DeviceConfigurationLegacy.SoftwareVersionProperty, VersionNo.Empty);
                            if (versionLegacy != VersionNo.Empty) {
                                version = versionLegacy.ToString();
                            }

                            temperatureObject = liveDevice.DeviceConfiguration.GetPropertyValueOrDefault<ENetTemperature>(ENet2DeviceConfigurationLegacy.TemperatureProperty, null);
                            ipAddress = liveDevice.DeviceConfiguration.GetPropertyValueOrDefault<IPAddress>(ENet2DeviceConfigurationLegacy.IpAddressProperty, null);
                            // Legacy defaults the connected-to address to IPAddress.Broadcast, so
                            // a missing property renders like a broadcast address. The Sympl
                            // branch defaults it to null, which renders as the EHC.H(271005) text.
                            addressToDevice = liveDevice.DeviceConfiguration.GetPropertyValueOrDefault<IPAddress>(ENet2DeviceConfigurationLegacy.ConnectedToIpAddressProperty, IPAddress.Broadcast);

                            // A missing runlevel defaults to Service, which leaves status
                            // unchanged; only Boot overrides it.
                            var deviceRunlevelLegacy = liveDevice.DeviceConfiguration.GetPropertyValueOrDefault(ENet2DeviceConfigurationLegacy.RunlevelProperty, ENetDeviceInfoButlerXtRunlevel.Service);
                            if (deviceRunlevelLegacy == ENetDeviceInfoButlerXtRunlevel.Boot) {
                                status = EHC.H(270978);
                            }
                            break;

                        case LiveDeviceType.ENet2Sympl:
                            var version2 = liveDevice.DeviceConfiguration.GetPropertyValueOrDefault<VersionNo>(ENet2DeviceConfigurationSympl.SoftwareVersionProperty, VersionNo.Empty);
                            if (version2 != VersionNo.Empty) {
                                version = version2.ToString();
                            }

                            temperatureObject = liveDevice.DeviceConfiguration.GetPropertyValueOrDefault<ENetTemperature>(ENet2DeviceConfigurationSympl.TemperatureProperty, null);
                            ipAddress = liveDevice.DeviceConfiguration.GetPropertyValueOrDefault<IPAddress>(ENet2DeviceConfigurationSympl.IpAddressProperty, null);
                            addressToDevice = liveDevice.DeviceConfiguration.GetPropertyValueOrDefault<IPAddress>(ENet2DeviceConfigurationSympl.ConnectedToIpAddressProperty, null);

                            var deviceRunlevel = liveDevice.DeviceConfiguration.GetPropertyValueOrDefault(ENet2DeviceConfigurationSympl.RunlevelProperty, ECubeRunlevel.Service);
                            // Runlevels other than BlueScreen and Production, including the
                            // Service default, keep the status computed above.
                            switch (deviceRunlevel) {
                                case ECubeRunlevel.BlueScreen:
                                    status = EHC.H(270978);
                                    break;
                                case ECubeRunlevel.Production:
                                    status = EHC.H(270985);
                                    break;
                            }
                            break;
                    }
                }

                // Temperature is only shown for Celsius readings; other units leave temperature
                // null and isTemperatureCorrect false.
                if (temperatureObject != null && temperatureObject.Unit == ENetUnit.Celsius) {
                    temperature = temperatureObject.GetTemperatureString(temperatureObject.Value);
                    // isTemperatureCorrect is true only when a range exists (MinValue differs from
                    // MaxValue) and the value lies outside it. For example, Min 0 and Max 70 give
                    // true for Value 75 and false for Value 40, while Min = Max gives false for
                    // any value.
                    isTemperatureCorrect = temperatureObject.MinValue != temperatureObject.MaxValue &&
                                           (temperatureObject.Value < temperatureObject.MinValue || temperatureObject.Value > temperatureObject.MaxValue);
                }

                var portalIpAddress = ipAddress != null ? ipAddress.ToString() : EHC.H(270998);
                // A null address gives EHC.H(271005), IPAddress.Broadcast gives EHC.H(270998), and
                // any other address gives its text form. ENet1 devices never set this address, so
                // they always show EHC.H(271005).
                var toDeviceIpAddress = addressToDevice != null ? (!Equals(addressToDevice, IPAddress.Broadcast) ? addressToDevice.ToString() : EHC.H(270998)) : EHC.H(271005);

                var isChangeFirmwareRequest = false;

                // When the live device is not an IManagedENetInterface, the && short-circuits:
                // IsFirmwareUpdateAvailable is not called and isChangeFirmwareRequest keeps its
                // false initial value. The second out value is discarded.
                bool isUpgradeToNewVersionNeeded = liveDevice is IManagedENetInterface enetInterface1 && enetInterface1.IsFirmwareUpdateAvailable(out isChangeFirmwareRequest, out var _);
                var identifier = liveDevice != null ? liveDevice.GetIdentifierString() : null;

                body.Devices.Add(new DeviceListPage.DeviceRow(status, name, type, version, temperature, isTemperatureCorrect, portalIpAddress, toDeviceIpAddress, isUpgradeToNewVersionNeeded, isChangeFirmwareRequest, identifier, interfaces[i].IsShowElement));
            }

            body.PushIndent(EHC.H(270633));

            // The page is returned with HTTP 200 in every case; the pending reset or update, or
            // null, travels with it as the PageResult's action.
            MenuResult response = new PageResult(Title, body.TransformText(), HttpStatusCode.OK, operation);

            return new[] { response };
        }
    }
}
