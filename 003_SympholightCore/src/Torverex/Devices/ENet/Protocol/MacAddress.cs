using System.Net.NetworkInformation;

namespace Torverex.Devices.ENet.Protocol
{
	/// <summary>
	/// A hardware address as carried in ENet messages (six bytes).
	/// </summary>
	public struct MacAddress
	{
		private readonly byte[] _bytes;

		public MacAddress(PhysicalAddress address)
		{
			_bytes = new byte[6];
			var bytes = address?.GetAddressBytes() ?? new byte[0];
			System.Array.Copy(bytes, _bytes, System.Math.Min(6, bytes.Length));
		}

		public PhysicalAddress PhysicalAddress => new PhysicalAddress(_bytes ?? new byte[6]);

		public override string ToString()
		{
			return PhysicalAddress.ToString();
		}
	}
}
