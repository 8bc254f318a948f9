namespace Torverex.Devices.ENet.Protocol
{
	/// <summary>
	/// Decimal prefix of a measured value.
	/// </summary>
	public enum ENetPrefix : byte
	{
		None = 0,
		Centi = 1,
		Milli = 2
	}
}
