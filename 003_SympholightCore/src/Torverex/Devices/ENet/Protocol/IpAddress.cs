using System.Net;

namespace Torverex.Devices.ENet.Protocol
{
	/// <summary>
	/// An IPv4 address as carried in ENet messages (network byte order).
	/// </summary>
	public struct IpAddress
	{
		public IpAddress(uint address)
		{
			Address = address;
		}

		public IpAddress(IPAddress address)
		{
#pragma warning disable 618
			Address = address == null ? 0u : (uint) address.Address;
#pragma warning restore 618
		}

		public uint Address { get; }

		public IPAddress ManagedAddress => new IPAddress(Address);

		public override string ToString()
		{
			return ManagedAddress.ToString();
		}
	}
}
