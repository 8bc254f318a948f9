using System.IO;

namespace Torverex.Devices.ENet.Protocol
{
	/// <summary>
	/// Tells that a device was selected (its select button pressed, or an instance chosen).
	/// </summary>
	public class ENetConnectionSelect : ENet2Message
	{
		internal const ushort Layer2Value = 1;

		public ENetConnectionSelect()
		{
			MessageLayer1 = MessageLayer1ENet.Connection;
			Layer2        = Layer2Value;
		}

		public MacAddress AddressMacSender { get; set; }

		public ENetDeviceType DeviceTypeSender { get; set; }

		protected override void WritePayload(BinaryWriter writer)
		{
			writer.Write(AddressMacSender);
			writer.Write((ushort) DeviceTypeSender);
		}

		protected override void ReadPayload(BinaryReader reader)
		{
			AddressMacSender = reader.ReadMacAddress();
			DeviceTypeSender = (ENetDeviceType) reader.ReadUInt16();
		}
	}
}
