namespace Torverex.Devices.ENet.Protocol
{
	/// <summary>
	/// Kind of password a device asks for.
	/// </summary>
	public enum ENetPasswordType : byte
	{
		None = 0
	}
}
