using System.Runtime.InteropServices;

namespace Torverex.Controllers.Net
{
	/// <summary>
	/// Matches the native in_addr layout: an IPv4 address in network byte order.
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	public struct InAddr
	{
		public uint Addr;
	}
}
