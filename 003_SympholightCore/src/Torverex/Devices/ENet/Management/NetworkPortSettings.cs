using Torverex.Contracts.Internal;
using Torverex.Devices.ENet.Protocol;

namespace Torverex.Devices.ENet.Management
{
	/// <summary>
	/// How a network port of a device is set up: address mode and, for a static address, address,
	/// subnet mask and gateway.
	/// </summary>
	public class NetworkPortSettings
	{
		public static readonly NetworkPortSettings Empty = new NetworkPortSettings();

		public NetworkPortSettings()
			: this(NetworkPortConfiguration.Unconfigured, default(IpAddress), default(IpAddress), default(IpAddress))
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
