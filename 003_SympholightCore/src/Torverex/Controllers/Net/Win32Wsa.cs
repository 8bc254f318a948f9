namespace Torverex.Controllers.Net
{
	/// <summary>
	/// Winsock result codes.
	/// </summary>
	internal static class Win32Wsa
	{
		public const int SOCKET_ERROR = -1;
		public const int ERROR_IO_PENDING = 997;
	}
}
