using System.IO;

namespace Torverex.Devices.ENet.Protocol
{
	/// <summary>
	/// The settings a controller is to take: its name, address and subnet mask (layer 2 number
	/// and wire form are this tree's own). The controller's next device info tells what it took.
	/// </summary>
	public class ENetDeviceConfiguration : ENet2Message
	{
		internal const ushort Layer2Value = 1;

		public ENetDeviceConfiguration()
		{
			MessageLayer1 = MessageLayer1ENet.Configuration;
			Layer2        = Layer2Value;
		}

		public MacAddress AddressMacTarget { get; set; }

		public string DeviceName { get; set; } = string.Empty;

		public IpAddress AddressIp { get; set; }

		public IpAddress IpSubNetMask { get; set; }

		protected override void WritePayload(BinaryWriter writer)
		{
			writer.Write(AddressMacTarget);
			writer.WriteText(DeviceName);
			writer.Write(AddressIp);
			writer.Write(IpSubNetMask);
		}

		protected override void ReadPayload(BinaryReader reader)
		{
			AddressMacTarget = reader.ReadMacAddress();
			DeviceName       = reader.ReadText();
			AddressIp        = reader.ReadIpAddress();
			IpSubNetMask     = reader.ReadIpAddress();
		}
	}
}
