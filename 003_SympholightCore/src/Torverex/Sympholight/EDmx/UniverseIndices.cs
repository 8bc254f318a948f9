namespace Torverex.Sympholight.EDmx
{
	/// <summary>
	/// The universe switches of the four ports of a node in one number (port 1 in the lowest
	/// byte); 0x7F in a byte leaves that port as it is.
	/// </summary>
	public enum UniverseIndices : uint
	{
		NoChange = 0x7F7F7F7F
	}
}
