/*
 * Mirrors the POSIX pollfd record, packed: descriptor, requested events and returned events.
 */
using System.Runtime.InteropServices;

namespace Torverex.Controllers.Net
{
	[StructLayout(LayoutKind.Sequential, Pack = 1)]
	internal struct PollFd
	{
		public int   FileDescriptor;
		public short Events;
		public short ReturnedEvents;
	}
}
