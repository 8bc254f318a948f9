namespace Torverex.Devices.ENet.Protocol
{
	/// <summary>
	/// The answer of an instance to a signed command: done, or why not.
	/// </summary>
	public enum ENetSympholightCommandResult : byte
	{
		Success = 0,
		LoginRequired = 1,
		LoginFailed = 2,
		Error = 3,
		NotAuthorized = 4
	}
}
