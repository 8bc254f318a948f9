using System.IO;

namespace Torverex.Devices.ENet.Protocol
{
	/// <summary>
	/// Request to every device of the network to answer with its device info. It carries the
	/// requester's own info, the kind of device asked for and how many hops it may travel.
	/// </summary>
	public class ENetDeviceInfoWhoIsThere : ENetDeviceInfo
	{
		public ENetDeviceInfoWhoIsThere()
		{
			MessageLayer2 = MessageLayer2DeviceInfo.WhoIsThere;
		}

		public ENetDeviceType RequestedDeviceType { get; set; }

		public ENetNetworkArea NetworkArea { get; set; }

		public byte HopCount { get; set; }

		protected override byte Kind => KindWhoIsThere;

		protected override void WritePayload(BinaryWriter writer)
		{
			base.WritePayload(writer);
			writer.Write((ushort) RequestedDeviceType);
			writer.Write((byte) NetworkArea);
			writer.Write(HopCount);
		}

		protected override void ReadPayload(BinaryReader reader)
		{
			base.ReadPayload(reader);
			RequestedDeviceType = (ENetDeviceType) reader.ReadUInt16();
			NetworkArea         = (ENetNetworkArea) reader.ReadByte();
			HopCount            = reader.ReadByte();
		}
	}
}
