namespace Torverex.Devices.ENet.Protocol
{
	/// <summary>
	/// A slave's verdict on a suggested apply time.
	/// </summary>
	public enum SuggestTimeResponseErrorCode : ushort
	{
		NoError = 0,
		Accepted = 1,
		ApplyTimeUnacceptableDueToFrequency = 2
	}
}
