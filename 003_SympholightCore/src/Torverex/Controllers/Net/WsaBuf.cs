using System.Runtime.InteropServices;

namespace Torverex.Controllers.Net
{
	/// <summary>
	/// Matches the native WSABUF layout.
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	internal unsafe struct WsaBuf
	{
		public int Length;
		public byte* Buffer;
	}
}
