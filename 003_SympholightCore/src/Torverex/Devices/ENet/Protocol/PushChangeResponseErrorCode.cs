namespace Torverex.Devices.ENet.Protocol
{
	/// <summary>
	/// Why the master did not take a pushed change.
	/// </summary>
	public enum PushChangeResponseErrorCode : ushort
	{
		None = 0,
		DataChecksumError = 1,
		DataRevision = 2,
		DataOutdated = 3
	}
}
