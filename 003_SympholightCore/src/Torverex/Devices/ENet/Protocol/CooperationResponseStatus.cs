namespace Torverex.Devices.ENet.Protocol
{
	/// <summary>
	/// How an instance answers a cooperation message.
	/// </summary>
	public enum CooperationResponseStatus : ushort
	{
		Success = 0,
		Error = 1,
		Retry = 2
	}
}
