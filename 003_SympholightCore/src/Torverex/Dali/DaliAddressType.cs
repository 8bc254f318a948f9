namespace Torverex.Dali
{
	/// <summary>
	/// How a DALI command is addressed: one device by its short address, a group, or all
	/// devices of the line.
	/// </summary>
	public enum DaliAddressType
	{
		None,
		Short,
		Group,
		Broadcast,
		Single = Short,
		Device = Short,
		Invalid = None
	}
}
