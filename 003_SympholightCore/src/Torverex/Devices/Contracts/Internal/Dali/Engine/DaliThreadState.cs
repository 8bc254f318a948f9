namespace Torverex.Devices.Contracts.Internal.Dali.Engine
{
	/// <summary>
	/// Whether the thread of a DALI line engine runs.
	/// </summary>
	public enum DaliThreadState
	{
		Stopped,
		Running
	}
}
