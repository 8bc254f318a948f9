/*
 * Serves an admin web page that lists every managed device interface and can queue a reset or a
 * firmware update for one ENet device. A POST names the action and a device identifier. The
 * matching interface's live device is wrapped in a deferred action, which is handed to the
 * PageResult instead of being run while the page is built. Each row then shows a status text, name
 * and type. Depending on the live device type, it also shows the software version, temperature, IP
 * address and connected-to address read from the device configuration, plus whether a firmware
 * update is offered.
 */
using Torverex.Devices.Contracts.Internal.DeviceManagement;
using Torverex.Devices.Contracts.Internal.Enet.Protocol;
using Torverex.Devices.Contracts.Internal.Interfaces.Protocols.ENet.Management;
using Torverex.Devices.ENet.Management;
using Torverex.Devices.ENet.Protocol;
using SympholightCore.Http.Core;
using System.Net;
using System.Reflection;
using System.Collections.Specialized;

namespace A {
  internal sealed class DevicesPage : IMenuModule {
    private readonly IDevicesManager devicesManager;

    private readonly string title;

    private readonly string uri;

    public DevicesPage(IDevicesManager devicesManager) {
      this.devicesManager = devicesManager;
      this.title = OPS.K(309131);
      this.uri = OPS.K(150944);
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
      // Only an empty sub-URL and one fixed sub-URL are handled; any other sub-URL gets null
      // instead of a page.
      if (!string.IsNullOrEmpty(url) && url != OPS.K(149850)) {
        return null;
      }
      // The interface array is fetched once and used both to find the action target and to build
      // the rows, so both see the same set of interfaces.
      IManagedInterface[] interfaces = this.devicesManager.GetInterfaces();
      string message = null;
      System.Action action = null;
      if (context.Request.HttpMethod == HttpMethod.Post) {
        // reset and update cannot both be true, because they compare the same field against two
        // different values.
        bool reset = formData[OPS.K(308781)] == OPS.K(308798);
        bool update = formData[OPS.K(308781)] == OPS.K(308809);
        string identifier = formData[OPS.K(308838)];
        if ((reset | update) && !string.IsNullOrEmpty(identifier)) {
          for (int i = 0; i < interfaces.Length; i = (i + 1)) {
            ILiveDevice liveDevice = interfaces[i].LiveDevice;
            IManagedENetInterface enetInterface;
            // An interface qualifies only if its live device exists, implements
            // IManagedENetInterface and reports the same identifier string. The loop does not stop
            // at a match, so if several matched, the action and message of the last one would be
            // kept.
            if (liveDevice != null && (enetInterface = liveDevice as IManagedENetInterface) != null
                && identifier.Equals(liveDevice.GetIdentifierString())) {
              string name = interfaces[i].DisplayName;
              if (string.IsNullOrEmpty(name)) {
                name = OPS.K(308855);
              }
              if (reset) {
                // The lambda captures enetInterface, which is declared inside the loop body, so it
                // keeps referring to the matched device after later iterations.
                action = new System.Action(() => {
                  enetInterface.ResetDevice();
                });
                message = OPS.K(308878) + name
                    + OPS.K(7788);
              } else {
                action = new System.Action(() => {
                  enetInterface.UpdateFirmware(null, false, true);
                });
                message = OPS.K(308953) + name
                    + OPS.K(7788);
              }
            }
          }
        }
      }
      DeviceListPage template = new DeviceListPage(message);
      for (int i = 0; i < interfaces.Length; i = (i + 1)) {
        ILiveDevice liveDevice = interfaces[i].LiveDevice;
        // Status starts with the text used when the interface is not online. An online interface
        // gets one of three texts: available and a show element, available but not a show element,
        // or unavailable. A runlevel read further down can still override it.
        string status = OPS.K(309048);
        if (interfaces[i].IsOnline) {
          status = (interfaces[i].IsAvailable ? (interfaces[i].IsShowElement ?
              OPS.K(309068) : OPS.K(309057)) :
              OPS.K(309077));
        }
        string name = interfaces[i].DisplayName;
        if (string.IsNullOrEmpty(name)) {
          name = OPS.K(308855);
        }
        string typeName = interfaces[i].DeviceType.DisplayName;
        string softwareVersion = null;
        string temperatureText = null;
        bool temperatureOutOfRange = false;
        ENetTemperature temperature = null;
        IPAddress ipAddress = null;
        IPAddress connectedToAddress = null;
        // Properties are read only when a live device with a configuration exists. Otherwise the
        // version, temperature and both addresses stay null.
        if (liveDevice?.DeviceConfiguration != null) {
          switch (liveDevice.DeviceType) {
            // ENet1 supplies only a version string and an IP address, so its temperature and
            // connected-to address stay null.
            case LiveDeviceType.ENet1: {
              softwareVersion = liveDevice.DeviceConfiguration.GetPropertyValueOrDefault(
                  ENet1DeviceConfiguration.SoftwareVersionProperty,
                  (string)null);
              ipAddress = liveDevice.DeviceConfiguration.GetPropertyValueOrDefault(
                  ENet1DeviceConfiguration.IpAddressProperty,
                  (IPAddress)null);
              break;
            }
            case LiveDeviceType.ENet2Legacy: {
              IVersionNo legacyVersion = liveDevice.DeviceConfiguration.GetPropertyValueOrDefault(
                  ENet2DeviceConfigurationLegacy.SoftwareVersionProperty,
                  VersionNo.Empty);
              // VersionNo.Empty is the default for a missing property, so an absent version leaves
              // softwareVersion null.
              if (legacyVersion != VersionNo.Empty) {
                softwareVersion = legacyVersion.ToString();
              }
              temperature = liveDevice.DeviceConfiguration.GetPropertyValueOrDefault(
                  ENet2DeviceConfigurationLegacy.TemperatureProperty,
                  (ENetTemperature)null);
              ipAddress = liveDevice.DeviceConfiguration.GetPropertyValueOrDefault(
                  ENet2DeviceConfigurationLegacy.IpAddressProperty,
                  (IPAddress)null);
              // For legacy devices a missing connected-to address defaults to IPAddress.Broadcast,
              // while the Sympl case defaults to null. The two defaults end up as different texts
              // further down.
              connectedToAddress = liveDevice.DeviceConfiguration.GetPropertyValueOrDefault(
                  ENet2DeviceConfigurationLegacy.ConnectedToIpAddressProperty,
                  IPAddress.Broadcast);
              ENetDeviceInfoButlerXtRunlevel legacyRunlevel
                    = liveDevice.DeviceConfiguration.GetPropertyValueOrDefault(
                  ENet2DeviceConfigurationLegacy.RunlevelProperty,
                  ENetDeviceInfoButlerXtRunlevel.Kernel);
              // A runlevel of Error replaces the status with the same text used for an unavailable
              // interface.
              if (legacyRunlevel == ENetDeviceInfoButlerXtRunlevel.Error) {
                status = OPS.K(309077);
              }
              break;
            }
            case LiveDeviceType.ENet2Sympl: {
              IVersionNo symplVersion = liveDevice.DeviceConfiguration.GetPropertyValueOrDefault(
                  ENet2DeviceConfigurationSympl.SoftwareVersionProperty,
                  VersionNo.Empty);
              if (symplVersion != VersionNo.Empty) {
                softwareVersion = symplVersion.ToString();
              }
              temperature = liveDevice.DeviceConfiguration.GetPropertyValueOrDefault(
                  ENet2DeviceConfigurationSympl.TemperatureProperty,
                  (ENetTemperature)null);
              ipAddress = liveDevice.DeviceConfiguration.GetPropertyValueOrDefault(
                  ENet2DeviceConfigurationSympl.IpAddressProperty,
                  (IPAddress)null);
              connectedToAddress = liveDevice.DeviceConfiguration.GetPropertyValueOrDefault(
                  ENet2DeviceConfigurationSympl.ConnectedToIpAddressProperty,
                  (IPAddress)null);
              ECubeRunlevel symplRunlevel = liveDevice.DeviceConfiguration.GetPropertyValueOrDefault(
                  ENet2DeviceConfigurationSympl.RunlevelProperty,
                  ECubeRunlevel.Kernel);
              // Error gets the unavailable text, as in the legacy case, and a download error gets
              // its own text.
              if (symplRunlevel == ECubeRunlevel.Error) {
                status = OPS.K(309077);
              } else if (symplRunlevel == ECubeRunlevel.DeviceDownloadError) {
                status = OPS.K(309084);
              }
              break;
            }
          }
        }
        // Temperature is shown only when its unit is degrees. It counts as out of range only when
        // MinValue and MaxValue differ and Value lies outside them. For example, min 0, max 70 and
        // value 75 give true, while equal limits such as 0 and 0 switch the check off.
        if (temperature != null && temperature.Unit == ENetUnit.Degree) {
          temperatureText = temperature.GetTemperatureString(temperature.Value);
          temperatureOutOfRange = temperature.MinValue != temperature.MaxValue && (
              temperature.Value < temperature.MinValue || temperature.Value > temperature.MaxValue);
        }
        string ipAddressText = ipAddress != null ? ipAddress.ToString() : OPS.K(309097);
        // A null address gives one fixed text. IPAddress.Broadcast, the legacy default, gives the
        // same text as a missing IP address. Any other address is printed. Rows without a device
        // configuration and ENet1 rows therefore get the null text.
        string connectedToText = connectedToAddress != null ? (!connectedToAddress.Equals(IPAddress.Broadcast) ? connectedToAddress.ToString() : OPS.K(309097)) : OPS.K(309104);
        IManagedENetInterface enetDevice = liveDevice as IManagedENetInterface;
        bool firmwareUpdateFlag = false;
        // The && stops for devices that are not IManagedENetInterface, so firmwareUpdateFlag stays
        // false for them; the offered version is discarded.
        bool firmwareUpdateAvailable = enetDevice != null && enetDevice.IsFirmwareUpdateAvailable(out firmwareUpdateFlag, out IVersionNo _);
        // This is null when there is no live device. Otherwise it is the same string the POST
        // handling compares against.
        string deviceIdentifier = liveDevice?.GetIdentifierString();
        template.Devices.Add(new DeviceListPage.DeviceRow(status, name, typeName, softwareVersion, temperatureText,
            temperatureOutOfRange, ipAddressText, connectedToText, firmwareUpdateAvailable,
            firmwareUpdateFlag, deviceIdentifier, interfaces[i].IsShowElement));
      }
      template.PushIndent(OPS.K(307920));
      // The deferred action, or null when nothing matched, travels with the page result rather
      // than being run here.
      PageResult page = new PageResult(Title, template.TransformText(),
          HttpStatusCode.OK, action);
      return new MenuResult[] { page };
    }
  }
}
