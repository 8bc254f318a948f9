using Torverex.Devices.ENet.Protocol;

namespace Torverex.Contracts.Internal
{
	/// <summary>
	/// How a network port of a device is set up: address mode and, for a static address, address,
	/// subnet mask and gateway (null where not set).
	/// </summary>
	public interface INetworkPortSettings
	{
		NetworkPortConfiguration Configuration { get; }

		IpAddress IpAddress { get; }

		IpAddress SubnetMask { get; }

		IpAddress Gateway { get; }
	}
}
