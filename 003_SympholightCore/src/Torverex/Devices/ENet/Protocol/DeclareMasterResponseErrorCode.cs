namespace Torverex.Devices.ENet.Protocol
{
	/// <summary>
	/// Why an instance refuses a master declaration.
	/// </summary>
	public enum DeclareMasterResponseErrorCode : ushort
	{
		NoError = 0,
		Busy = 1,
		BusyDoNotDisturb = 2,
		LowerPriority = 3
	}
}
