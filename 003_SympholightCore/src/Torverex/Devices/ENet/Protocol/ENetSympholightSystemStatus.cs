namespace Torverex.Devices.ENet.Protocol
{
	/// <summary>
	/// Running state that a Sympholight instance reports about itself.
	/// </summary>
	public enum ENetSympholightSystemStatus : byte
	{
		Default = 0,
		Ok = 0,
		Idle = 1,
		Booting = 2,
		Running = 3,
		Stopped = 4
	}
}
