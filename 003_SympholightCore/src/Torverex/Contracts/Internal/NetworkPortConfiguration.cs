namespace Torverex.Contracts.Internal
{
	/// <summary>
	/// How a network port of a device gets its address.
	/// </summary>
	public enum NetworkPortConfiguration : byte
	{
		Unconfigured = 0,
		AutomaticIp = 1,
		Auto = AutomaticIp,
		DHCP = 2,
		Static = 3,
		IpaSacn = 4
	}
}
