namespace Torverex.Contracts.Internal.Devices
{
	/// <summary>
	/// The priority a DALI forward frame is sent with on the line (1 highest, 5 lowest).
	/// </summary>
	public enum DaliCommandPriority : byte
	{
		Highest = 1,
		High = 2,
		Normal = 3,
		Low = 4,
		Lowest = 5
	}
}
