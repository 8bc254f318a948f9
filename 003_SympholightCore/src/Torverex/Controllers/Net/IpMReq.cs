using System.Runtime.InteropServices;

namespace Torverex.Controllers.Net
{
	/// <summary>
	/// Matches the native ip_mreq layout used to join and leave multicast groups.
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	internal struct IpMReq
	{
		public uint MulticastGroupAddress;
		public uint InterfaceAddress;

		public static readonly unsafe int Size = sizeof(IpMReq);
	}
}
