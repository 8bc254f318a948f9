namespace Torverex.Sympholight.EDmx
{
	/// <summary>
	/// Values of the ArtAddress message (Art-Net 4): 0x7F leaves the net or sub-net switch as it
	/// is; None is the command that changes nothing else.
	/// </summary>
	public enum DeviceCommand : byte
	{
		None = 0x00,
		NoChangeAddress = 0x7F,
		NoChangeSub = 0x7F
	}
}
