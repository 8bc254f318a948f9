/*
 * Address-family numbers as a 16-bit enum, and Win32UdpPort creates its socket with InterNetwork.
 * Ipx shares the value of Ns and Osi shares the value of Iso, so those names are aliases, and 20
 * and 27 have no name.
 */
namespace Torverex.Controllers.Net
{
	public enum AddressFamily : ushort
	{
		Unspecified      = 0,
		Unix             = 1,
		InterNetwork     = 2,
		ImpLink          = 3,
		Pup              = 4,
		Chaos            = 5,
		Ns               = 6,
		Ipx              = Ns,
		Iso              = 7,
		Osi              = Iso,
		Ecma             = 8,
		DataKit          = 9,
		Ccitt            = 10,
		Sna              = 11,
		DecNet           = 12,
		DataLink         = 13,
		Lat              = 14,
		HyperChannel     = 15,
		AppleTalk        = 16,
		NetBios          = 17,
		VoiceView        = 18,
		FireFox          = 19,
		Banyan           = 21,
		Atm              = 22,
		InterNetworkV6   = 23,
		Cluster          = 24,
		Ieee12844        = 25,
		Irda             = 26,
		NetworkDesigners = 28,
	}
}
