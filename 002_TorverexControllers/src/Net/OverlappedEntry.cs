/*
 * Mirrors the layout of a Windows I/O completion port OVERLAPPED_ENTRY record.
 */
namespace Torverex.Controllers.Net
{
	internal struct OverlappedEntry
	{
		public unsafe nuint       CompletionKey;
		public unsafe WsaOverlapped* Overlapped;
		public unsafe nuint Internal;
		public uint    NumberOfBytesTransferred;
	}
}
