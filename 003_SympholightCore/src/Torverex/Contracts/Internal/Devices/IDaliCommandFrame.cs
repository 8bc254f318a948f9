namespace Torverex.Contracts.Internal.Devices
{
	/// <summary>
	/// A DALI forward frame: its bytes (address byte first), the number of bits sent, whether it
	/// is sent twice (configuration commands) and its priority.
	/// </summary>
	public interface IDaliCommandFrame
	{
		byte[] Data { get; }

		byte BitCount { get; }

		bool SendTwice { get; }

		DaliCommandPriority CommandPriority { get; }
	}
}
