using System.IO;

namespace Torverex.Devices.ENet.Protocol
{
	/// <summary>
	/// A command to one device: reset it, or put it into another runlevel.
	/// </summary>
	public class ENetDeviceCommand : ENet2Message
	{
		internal const ushort ResetLayer2 = 1;
		internal const ushort SetRunlevelLayer2 = 2;

		public ENetDeviceCommand()
			: this(ResetLayer2)
		{
		}

		internal ENetDeviceCommand(ushort layer2)
		{
			MessageLayer1 = MessageLayer1ENet.Device;
			Layer2        = layer2;
		}

		public MacAddress AddressMacTarget { get; set; }

		public ENetRunlevel Runlevel { get; set; }

		protected override void WritePayload(BinaryWriter writer)
		{
			writer.Write(AddressMacTarget);
			writer.Write((byte) Runlevel);
		}

		protected override void ReadPayload(BinaryReader reader)
		{
			AddressMacTarget = reader.ReadMacAddress();
			Runlevel         = (ENetRunlevel) reader.ReadByte();
		}
	}
}
