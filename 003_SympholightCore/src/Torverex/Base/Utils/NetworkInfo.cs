using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.NetworkInformation;

namespace Torverex.Base.Utils
{
    /// <summary>
    /// The machine's network adapters that are up, and an event when their addresses change.
    /// </summary>
    public static class NetworkInfo
    {
        /// <summary>
        /// The address that stands for "no address chosen yet".
        /// </summary>
        public const string DefaultIp = "0.0.0.0";

        static NetworkInfo()
        {
            NetworkChange.NetworkAddressChanged += (sender, e) => Changed?.Invoke(null, EventArgs.Empty);
        }

        public static event EventHandler Changed;

        public static IEnumerable<AdapterInfo> Adapters =>
            NetworkInterface.GetAllNetworkInterfaces()
                .Where(n => n.OperationalStatus == OperationalStatus.Up && n.NetworkInterfaceType != NetworkInterfaceType.Loopback)
                .Select(n => new AdapterInfo(n))
                .ToList();
    }
}
