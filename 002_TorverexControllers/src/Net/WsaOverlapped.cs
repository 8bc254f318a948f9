/*
 * Mirrors the Winsock WSAOVERLAPPED record; Win32UdpPort sets EventHandle so that event is
 * signalled when an overlapped receive completes.
 */
using System;
using System.Runtime.InteropServices;
using Torverex.Fundamentals.Memory;

namespace Torverex.Controllers.Net
{
	[StructLayout(LayoutKind.Sequential)]
	internal struct WsaOverlapped
	{
		public nint Internal;
		public nint InternalHigh;
      
		public uint Offset;
		public uint OffsetHigh;

		public nint EventHandle;

		public static readonly unsafe int Size = sizeof(WsaOverlapped);
	}
}
