namespace Torverex.Controllers.Properties
{
	/// <summary>
	/// Texts of the controllers layer (log messages and thread names).
	/// </summary>
	internal static class Resources
	{
		internal const string UdpReceiveThreadName = "UDP receive {0}";
		internal const string UdpFailCreateSocket = "UDP port {0}: the socket could not be created";
		internal const string UdpFailCreateIoPort = "UDP port {0}: the I/O completion port could not be created";
		internal const string UdpFailCreateHandles = "UDP port {0}: the wait handles could not be created";
		internal const string UdpRecovered = "UDP port {0} ({1}) works again";
		internal const string UdpReceiveError = "UDP port: datagram from {0} could not be handled: {1}";
		internal const string UdpFailJoinMulticastGroup = "Multicast group {0} could not be joined on {1}";
	}
}
