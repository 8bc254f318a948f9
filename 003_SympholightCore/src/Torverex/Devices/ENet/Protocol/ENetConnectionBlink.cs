using System.IO;

namespace Torverex.Devices.ENet.Protocol
{
	/// <summary>
	/// Asks a device to blink its identification light: for Duration blink cycles (0 stops,
	/// ushort.MaxValue blinks until stopped), OnTime and OffTime in milliseconds.
	/// </summary>
	public class ENetConnectionBlink : ENet2Message
	{
		internal const ushort Layer2Value = 2;

		public ENetConnectionBlink()
		{
			MessageLayer1 = MessageLayer1ENet.Connection;
			Layer2        = Layer2Value;
		}

		public MacAddress AddressMacTarget { get; set; }

		public ushort Duration { get; set; }

		public ushort OnTime { get; set; }

		public ushort OffTime { get; set; }

		protected override void WritePayload(BinaryWriter writer)
		{
			writer.Write(AddressMacTarget);
			writer.Write(Duration);
			writer.Write(OnTime);
			writer.Write(OffTime);
		}

		protected override void ReadPayload(BinaryReader reader)
		{
			AddressMacTarget = reader.ReadMacAddress();
			Duration         = reader.ReadUInt16();
			OnTime           = reader.ReadUInt16();
			OffTime          = reader.ReadUInt16();
		}
	}
}
