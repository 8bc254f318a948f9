using System.Net;
using System.Runtime.InteropServices;

namespace Torverex.Controllers.Net
{
	/// <summary>
	/// Matches the native sockaddr_in layout; port and address are in network byte order.
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	public unsafe struct SockAddrIn
	{
		public AddressFamily Family;
		public ushort Port;
		public InAddr Addr;
		public fixed byte Zero[8];

		public static readonly int Size = sizeof(SockAddrIn);

		public SockAddrIn(IPAddress address, ushort port)
		{
			Family    = AddressFamily.InterNetwork;
			Port      = (ushort) IPAddress.HostToNetworkOrder((short) port);
#pragma warning disable 618
			Addr.Addr = (uint) address.Address;
#pragma warning restore 618
		}
	}
}
