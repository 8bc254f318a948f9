/*
 * Renders and updates a form with two lists of IP addresses and one interface value. A POST with
 * the expected action field is split, validated and written into the shared configuration and the
 * eNet manager's interface filter. SaveConfiguration then persists it to an XML file. The page is
 * always rendered from the configuration as it stands after any update. After a rejected post it
 * shows the earlier values; after a failed save it shows the new in-memory values.
 */
using Torverex.Contracts.Internal;
using Torverex.Devices.Contracts.Internal.Interfaces.Protocols.ENet.Management;
using log4net;
using SympholightCore.Http.Core;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Net;

namespace A {
  /// <summary>
  /// Manages the interface settings.
  /// </summary>
  internal class InterfaceFilterSettingsPage : IMenuModule {
    /// <summary>
    /// The logger.
    /// </summary>
    private readonly ILog log = LogManager.GetLogger(OPS.K(5983), OPS.K(308035));
    /// <summary>
    /// The configuration.
    /// </summary>
    private readonly ISympholightConfigurationInternal configuration;
    /// <summary>
    /// The path helper.
    /// </summary>
    private readonly IPathHelper pathHelper;
    /// <summary>
    /// The DMX IO device management.
    /// </summary>
    private readonly IENetManager enetManager;
    /// <summary>
    /// The human-readable name of this section.
    /// </summary>
    private readonly string title;
    /// <summary>
    /// The target URI of this section.
    /// </summary>
    private readonly string uri;
    /// <summary>
    /// Initializes a new instance of the <see cref="InterfaceFilterSettingsPage"/> class.
    /// </summary>
    /// <param name="cfg">The configuration.</param>
    /// <param name="pathHelper">The path helper.</param>
    /// <param name="enetManager">The eNet device manager.</param>
    public InterfaceFilterSettingsPage(ISympholightConfigurationInternal cfg, IPathHelper pathHelper, IENetManager enetManager) 
    {
      configuration = cfg;
      this.pathHelper = pathHelper;
      this.enetManager = enetManager;
      title = OPS.K(317338);
      uri = OPS.K(317389);
    }
    /// <inheritdoc/>
    public string Title { get { return title; } }
    /// <inheritdoc/>
    public string Uri { get { return uri; } }
    /// <inheritdoc/>
    public bool ReadsFormData { get { return true; } }
    /// <inheritdoc/>
    public MenuResult[] GetPages(SympholightCore.Http.Core.HttpContext context, Menu menu, string url, bool hasUsers, NameValueCollection formData) {
      string changeConfirm = null;
      string changeError = null;
      if (formData != null && formData[OPS.K(307668)] == OPS.K(317167) && context.Request.HttpMethod == HttpMethod.Post) {
        var ipsE = formData[OPS.K(317200)]?.Split(new[] { ',', ' ' }, StringSplitOptions.RemoveEmptyEntries) ?? new string[0];
        var ipsA = formData[OPS.K(317221)]?.Split(new[] { ',', ' ' }, StringSplitOptions.RemoveEmptyEntries) ?? new string[0];
        // The interface value is stored exactly as given; unlike the two lists it is not checked
        // with IPAddress.TryParse.
        var ip = formData[OPS.K(317246)] ?? string.Empty;
        foreach (var ad in ipsE) {
          if (!IPAddress.TryParse(ad, out _)) {
            changeError = OPS.K(317283) + ad;
            break;
          }
        }

        // This loop runs even if the first one found a bad entry. When both lists are invalid, the
        // message names the first bad entry of the second list.
        foreach (var ad in ipsA) {
          if (!IPAddress.TryParse(ad, out _)) {
            changeError = OPS.K(317283) + ad;
            break;
          }
        }

        // Both configuration lists and the eNet filter change before the save is attempted. A
        // failed save leaves the new values active in memory, and only the message reports the
        // failure.
        if (changeError == null) {
          configuration.DisabledEnetIpAddresses = new List<string>(ipsE);
          configuration.ArtNetIpDenyList = new List<string>(ipsA);
          configuration.SacnLocalInterface = ip;
          enetManager.InterfaceFilter = ipsE;
          if (!SaveConfiguration()) {
            changeError = OPS.K(307861);
          } else {
            changeConfirm = OPS.K(307820);
          }
        }
      }

      // A null list is shown as an empty field rather than failing the join.
      var disabled = string.Empty;
      if (configuration.DisabledEnetIpAddresses != null) {
        disabled = string.Join(OPS.K(53059), configuration.DisabledEnetIpAddresses);
      }
      var ignore = string.Empty;
      if (configuration.ArtNetIpDenyList != null) {
        ignore = string.Join(OPS.K(53059), configuration.ArtNetIpDenyList);
      }
      var section = new InterfaceSettingsSectionTemplate(disabled, ignore, configuration.SacnLocalInterface ?? string.Empty, changeError, changeConfirm);
      section.PushIndent(OPS.K(307920));
      var page = new PageResult(Title, section.TransformText(), HttpStatusCode.OK, null);
      return new MenuResult[] { page };
    }

    /// <summary>
    /// Saves the configuration to its XML file.
    /// </summary>
    /// <returns>True if the configuration was saved.</returns>
    private bool SaveConfiguration() {
      try {
        // FileMode.Create truncates any existing file, and FileShare.Read lets other readers open
        // it meanwhile. Any exception from resolving the path, opening the file or serializing is
        // logged and turned into false.
        using (var f = new FileInfo(this.pathHelper.GetPath(RootPathKind.User, VersionedPath.Absolute, OPS.K(307925))).Open(FileMode.Create, FileAccess.Write, FileShare.Read)) {
          this.configuration.SaveToXml(f);
          return true;
        }
      } catch (Exception) {
        log.Warn(OPS.K(307958));
        return false;
      }
    }
  }
}
