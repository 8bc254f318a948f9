/*
 * Shows and changes IPv4 settings per network adapter. A POST is validated field by field and, if
 * every check passes, handed to the platform with ApplyNetworkSettings, and the change is logged
 * with the client address. On Unix, adapters are found as subdirectories of a fixed path, with
 * known settings from the platform or a default for unknown ones. Each adapter becomes one
 * rendered section, and those whose name starts with a given prefix are listed first. On other
 * platforms the result is an empty array.
 */
using Torverex.Contracts.Internal;
using Torverex.Devices.ENet.Management;
using Torverex.Devices.ENet.Protocol;
using log4net;
using SympholightCore.Http.Core;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Net;

namespace A {
  /// <summary>
  /// Displays interface settings.
  /// </summary>
  internal sealed class NetworkPortSettingsPage : IMenuModule {
    /// <summary>
    /// The logger.
    /// </summary>
    private readonly ILog log = LogManager.GetLogger(OPS.K(5983), OPS.K(308035));
    /// <summary>
    /// The platform features API.
    /// </summary>
    private readonly IPlatformFeatures platform;
    /// <summary>
    /// The human-readable name of this section.
    /// </summary>
    private readonly string title;
    /// <summary>
    /// The target URI of this section.
    /// </summary>
    private readonly string uri;
    /// <summary>
    /// Initializes a new instance of the <see cref="NetworkPortSettingsPage"/> class.
    /// </summary>
    /// <param name="platform">The platform provider object to use for configuration.</param>
    public NetworkPortSettingsPage(IPlatformFeatures platform) {
      this.platform = platform;
      this.title = OPS.K(318390);
      this.uri = OPS.K(318423);
    }
    /// <inheritdoc/>
    public string Title => this.title;
    /// <inheritdoc/>
    public string Uri => this.uri;
    /// <inheritdoc/>
    public bool ReadsFormData => true;

    /// <inheritdoc/>
    public MenuResult[] GetPages(SympholightCore.Http.Core.HttpContext context, Menu menu, string url, bool hasUsers, NameValueCollection formData) {

      // Other sub-URLs get null, so this module serves no sub-pages.
      if (!string.IsNullOrEmpty(url) && url != OPS.K(149850)) {
        return null;
      }

      string configError = null;
      string configConfirmation = null;
      string selectAdapter = null;
      if (context.Request.HttpMethod == HttpMethod.Post) {
        // DHCP is only the starting value; an unrecognized mode sets an error, so it is never
        // applied by default.
        NetworkPortConfiguration config = NetworkPortConfiguration.DHCP;
        string requestedConfig = formData[OPS.K(317511)];
        if (requestedConfig == OPS.K(317530)) {
          config = NetworkPortConfiguration.Unconfigured;
        } else if (requestedConfig == OPS.K(317553)) {
          config = NetworkPortConfiguration.Static;
        } else if (requestedConfig == OPS.K(317566)) {
          config = NetworkPortConfiguration.DHCP;
        } else {
          configError = OPS.K(317629);
        }

        // Checks run one after another and each failure replaces the previous message, so only the
        // last failing field is reported.
        if (!IPAddress.TryParse(formData[OPS.K(317690)], out var ipa)) {
          configError = OPS.K(317709);
        }

        if (!IPAddress.TryParse(formData[OPS.K(317772)], out var submask)) {
          configError = OPS.K(317793);
        }

        // A missing or invalid gateway is not an error; it falls back to IPAddress.Any.
        if (!IPAddress.TryParse(formData[OPS.K(317858)], out var gateway)) {
          gateway = IPAddress.Any;
        }

        selectAdapter = formData[OPS.K(317873)];
        if (string.IsNullOrWhiteSpace(selectAdapter)) {
          configError = OPS.K(317892);
        }

        // Settings are applied only when mode, address, mask and adapter name are all valid.
        if (configError == null) {
          var settings = new NetworkPortSettings(
            config, new IpAddress(ipa),
            new IpAddress(submask), new IpAddress(gateway));
          platform.ApplyNetworkSettings(selectAdapter, settings);
          configConfirmation = OPS.K(317971);
          log.Info(string.Format(OPS.K(318076), context.Request.RemoteEndPoint.Address));
        }
      }

      var result = new List<MenuResult>();
      var prefixedPages = new List<MenuResult>();
      var otherPages = new List<MenuResult>();

      // Adapter discovery runs only on Unix; elsewhere no adapter sections are built, even after a
      // successful POST.
      if (Environment.OSVersion.Platform == PlatformID.Unix) {
        var knownSettings = platform.NetworkSettings;
        try {
          foreach (var directory in new DirectoryInfo(OPS.K(318195)).GetDirectories()) {
            // One directory name is skipped and never gets a section.
            if (directory.Name == OPS.K(318224)) {
              continue;
            }
            // Adapters without known settings get a default: DHCP for one specific name,
            // Unconfigured for all others, with no addresses.
            if (!knownSettings.TryGetValue(directory.Name, out var value)) {
              value = new NetworkPortSettings(directory.Name == OPS.K(318229) ? NetworkPortConfiguration.DHCP : NetworkPortConfiguration.Unconfigured, null, null, null);
            }
            // Null addresses are shown with a placeholder. The POST's message goes only to the
            // section whose name matches the submitted adapter.
            var rc = new NetworkAdapterSettingsSectionTemplate(directory.Name, value.Configuration, value.IpAddress?.ManagedAddress.ToString() ?? OPS.K(318238),
              value.SubnetMask?.ManagedAddress.ToString() ?? OPS.K(318238), value.Gateway?.ManagedAddress.ToString() ?? OPS.K(318238),
              selectAdapter == directory.Name ? configError : null, selectAdapter == directory.Name ? configConfirmation : null);
            rc.PushIndent(OPS.K(307920));
            // Prefixed adapters go into their own list so they appear before the rest whatever the
            // enumeration order.
            if (directory.Name.StartsWith(OPS.K(318253), StringComparison.Ordinal)) {
              prefixedPages.Add(new PageResult(OPS.K(318260) + directory.Name + OPS.K(19077), rc.TransformText(), HttpStatusCode.OK, null));
            } else {
              otherPages.Add(new PageResult(OPS.K(318325) + directory.Name + OPS.K(19077), rc.TransformText(), HttpStatusCode.OK, null));
            }
          }
        } catch (Exception) {
        }
      }
      // If enumeration threw partway, the sections built before the failure are still returned.
      result.AddRange(prefixedPages);
      result.AddRange(otherPages);
      return result.ToArray();
    }
  }
}
