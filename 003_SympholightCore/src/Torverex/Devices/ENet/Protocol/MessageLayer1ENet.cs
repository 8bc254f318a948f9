namespace Torverex.Devices.ENet.Protocol
{
	/// <summary>
	/// First level of an ENet2 message's kind.
	/// </summary>
	public enum MessageLayer1ENet : ushort
	{
		Global = 1,
		Connection = 2,
		Dmx = 3,
		Configuration = 4,
		Device = 5,
		Dali = 6,
		Serial = 7,
		Sympholight = 8
	}
}
