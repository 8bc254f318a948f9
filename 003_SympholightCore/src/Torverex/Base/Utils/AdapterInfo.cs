using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;

namespace Torverex.Base.Utils
{
    /// <summary>
    /// One network adapter with its IPv4 addresses, each with its subnet mask.
    /// </summary>
    public class AdapterInfo
    {
        public AdapterInfo(NetworkInterface networkInterface)
        {
            NetworkInterface = networkInterface;
            Ipv4Addresses = networkInterface.GetIPProperties().UnicastAddresses
                .Where(a => a.Address.AddressFamily == AddressFamily.InterNetwork)
                .Select(a => (a.Address, a.IPv4Mask))
                .ToList();
        }

        public NetworkInterface NetworkInterface { get; }

        public IList<(IPAddress, IPAddress)> Ipv4Addresses { get; }
    }
}
