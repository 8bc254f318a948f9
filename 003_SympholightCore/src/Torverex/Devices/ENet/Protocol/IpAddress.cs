using System.Net;

namespace Torverex.Devices.ENet.Protocol
{
	/// <summary>
	/// An IPv4 address as carried in ENet messages (network byte order). Settings and messages
	/// leave an address they do not carry null; it goes on the wire as 0.0.0.0.
	/// </summary>
	public sealed class IpAddress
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

		public override bool Equals(object obj)
		{
			return obj is IpAddress other && other.Address == Address;
		}

		public override int GetHashCode()
		{
			return Address.GetHashCode();
		}

		public override string ToString()
		{
			return ManagedAddress.ToString();
		}
	}
}
