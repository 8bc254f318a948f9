using Torverex.Contracts.Internal;
using Torverex.Devices.ENet.Protocol;

namespace Torverex.Devices.ENet.Management
{
	/// <summary>
	/// How a network port of a device is set up: address mode and, for a static address, address,
	/// subnet mask and gateway.
	/// </summary>
	public class NetworkPortSettings : INetworkPortSettings
	{
		public static readonly NetworkPortSettings Empty = new NetworkPortSettings();

		public NetworkPortSettings()
			: this(NetworkPortConfiguration.Unconfigured, new IpAddress(0u), new IpAddress(0u), new IpAddress(0u))
		{
		}

		public NetworkPortSettings(NetworkPortConfiguration configuration, IpAddress ipAddress, IpAddress subnetMask, IpAddress gateway)
		{
			Configuration = configuration;
			IpAddress     = ipAddress;
			SubnetMask    = subnetMask;
			Gateway       = gateway;
		}

		public NetworkPortConfiguration Configuration { get; }

		public IpAddress IpAddress { get; }

		public IpAddress SubnetMask { get; }

		public IpAddress Gateway { get; }
	}
}
