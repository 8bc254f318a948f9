using System;
using System.Net.Sockets;
using System.Runtime.InteropServices;

namespace Torverex.Controllers.Net
{
	/// <summary>
	/// The Winsock and kernel32 calls of <see cref="Win32UdpPort"/>; they exist on Windows only.
	/// </summary>
	internal static unsafe class Win32NativeMethods
	{
		[DllImport("ws2_32.dll", EntryPoint = "socket", SetLastError = true)]
		public static extern nint CreateSocket(AddressFamily addressFamily, SocketType socketType, ProtocolType protocolType);

		[DllImport("ws2_32.dll", EntryPoint = "setsockopt", SetLastError = true)]
		public static extern int SetSocketOption(nint socket, SocketOptionLevel level, SocketOptionName optionName, void* optionValue, int optionLength);

		[DllImport("ws2_32.dll", EntryPoint = "bind", SetLastError = true)]
		public static extern int Bind(nint socket, SockAddrIn address, int addressLength);

		[DllImport("ws2_32.dll", EntryPoint = "closesocket", SetLastError = true)]
		public static extern int CloseSocket(nint socket);

		[DllImport("ws2_32.dll", EntryPoint = "shutdown", SetLastError = true)]
		public static extern int ShutdownSocket(nint socket, SocketShutdown how);

		[DllImport("ws2_32.dll", SetLastError = true)]
		public static extern int WSARecvFrom(nint socket, WsaBuf* buffers, int bufferCount, out uint bytesReceived, ref uint flags, SockAddrIn* from, ref int fromLength, WsaOverlapped* overlapped, IntPtr completionRoutine);

		[DllImport("ws2_32.dll", SetLastError = true)]
		public static extern nint WSACreateEvent();

		[DllImport("ws2_32.dll", SetLastError = true)]
		public static extern bool WSASetEvent(nint eventHandle);

		[DllImport("ws2_32.dll", SetLastError = true)]
		public static extern bool WSACloseEvent(nint eventHandle);

		[DllImport("ws2_32.dll", SetLastError = true)]
		public static extern int WSAWaitForMultipleEvents(int eventCount, nint* events, bool waitAll, uint timeout, bool alertable);

		[DllImport("ws2_32.dll", SetLastError = true)]
		public static extern bool WSAGetOverlappedResult(nint socket, WsaOverlapped* overlapped, out uint bytesTransferred, bool wait, out uint flags);

		[DllImport("kernel32.dll", SetLastError = true)]
		public static extern nint CreateIoCompletionPort(nint fileHandle, IntPtr existingCompletionPort, UIntPtr completionKey, uint numberOfConcurrentThreads);

		[DllImport("kernel32.dll", SetLastError = true)]
		public static extern bool CloseHandle(nint handle);
	}
}
