/*
 * Lists the host's Ethernet and Wi-Fi adapters in a single read-only page. For each adapter it
 * builds the hardware address, the IPv4 addresses and the matching subnet masks as text, and fills
 * one table row. The page is answered only for an empty url or one specific value. Any exception
 * while enumerating or rendering yields null instead of a partial table.
 */
using SympholightCore.Http.Core;
using System;
using System.Collections.Specialized;
using System.Net;

namespace A {
  /// <summary>
  /// Displays network interface settings.
  /// </summary>
  internal sealed class NetworkInterfacesPage : IMenuModule {
    /// <summary>
    /// The human-readable name of this section.
    /// </summary>
    private readonly string title;
    /// <summary>
    /// The target URI of this section.
    /// </summary>
    private readonly string uri;
    /// <summary>
    /// Initializes a new instance of the <see cref="NetworkInterfacesPage"/> class.
    /// </summary>
    public NetworkInterfacesPage() {
      title = OPS.K(317449);
      uri = OPS.K(317488);
    }
    /// <inheritdoc/>
    public string Title { get { return title; } }
    /// <inheritdoc/>
    public string Uri { get { return uri; } }
    /// <inheritdoc/>
    public bool ReadsFormData { get { return false; } }

    /// <inheritdoc/>
    public MenuResult[] GetPages(SympholightCore.Http.Core.HttpContext context, Menu menu, string url, bool hasUsers, NameValueCollection formData) {
      // Other sub-URLs get null, so this module serves no sub-pages.
      if (!string.IsNullOrEmpty(url) && url != OPS.K(149850)) {
        return null;
      }
      var section = new NetworkAdaptersSectionTemplate();
      try {
        foreach (var networkInterface in System.Net.NetworkInformation.NetworkInterface.GetAllNetworkInterfaces()) {
          // Loopback, tunnel and other interface types are skipped entirely.
          if (networkInterface.NetworkInterfaceType == System.Net.NetworkInformation.NetworkInterfaceType.Ethernet ||
            networkInterface.NetworkInterfaceType == System.Net.NetworkInformation.NetworkInterfaceType.Wireless80211) {
            var ips = Torverex.Devices.ENet.Management.ENetPort.GetIPv4Info(networkInterface);
            var hwaddr = string.Empty;
            // Each byte is formatted separately and a separator goes between bytes only, so six
            // bytes give six groups and five separators.
            var addressBytes = networkInterface.GetPhysicalAddress().GetAddressBytes();
            for (int i = 0; i < addressBytes.Length; i++) {
              hwaddr += string.Format(OPS.K(317436), addressBytes[i]);
              if (i != addressBytes.Length - 1) {
                hwaddr += OPS.K(79664);
              }
            }
            var addresses = string.Empty;
            var masks = string.Empty;
            // Addresses and masks are built in step from the same tuples, so the nth mask always
            // belongs to the nth address.
            for (int i = 0, max = ips.Count; i < max; i++) {
              var next = ips[i];
              addresses += next.Item1.ToString();
              masks += next.Item2.ToString();
              if (i != max - 1) {
                addresses += OPS.K(53059);
                masks += OPS.K(53059);
              }
            }

            // An adapter with no IPv4 address shows a placeholder instead of an empty cell.
            if (string.IsNullOrEmpty(addresses)) {
              addresses = OPS.K(1566);
            }

            if (string.IsNullOrEmpty(masks)) {
              masks = OPS.K(1566);
            }
            section.Rows.Add(new NetworkAdaptersSectionTemplate.NetworkAdapterRow(networkInterface.Name, networkInterface.Description, hwaddr, networkInterface.OperationalStatus.ToString(), addresses, masks));
          }
        }

        section.PushIndent(OPS.K(307920));
        string content = section.TransformText();
        var responseInfo = new PageResult(OPS.K(317449), content, HttpStatusCode.OK, null);
        return new MenuResult[] { responseInfo };
      } catch (Exception) {
        return null;
      }
    }
  }
}
