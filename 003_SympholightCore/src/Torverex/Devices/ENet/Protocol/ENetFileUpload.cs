using System.IO;

namespace Torverex.Devices.ENet.Protocol
{
	/// <summary>
	/// One part of a file or firmware upload to a device. The header's sequence numbers the
	/// upload, its index and count place the part among the upload's parts. Every part carries the
	/// file's name, version, the run level to install it in (a firmware image: none), whether it
	/// is firmware, whether the device clears its file system first and the file's whole length,
	/// then the part's bytes. The device answers each part with an ENetFileUploadAnswer.
	/// </summary>
	public class ENetFileUpload : ENet2Message
	{
		internal const ushort Layer2Value = 3;

		public ENetFileUpload()
		{
			MessageLayer1 = MessageLayer1ENet.Device;
			Layer2        = Layer2Value;
		}

		public MacAddress AddressMacTarget { get; set; }

		public bool IsFirmware { get; set; }

		public ENetRunlevel Runlevel { get; set; }

		public bool ClearFileSystem { get; set; }

		public uint Length { get; set; }

		public string FileName { get; set; }

		public string Version { get; set; }

		public byte[] Data { get; set; } = new byte[0];

		protected override void WritePayload(BinaryWriter writer)
		{
			writer.Write(AddressMacTarget);
			writer.Write(IsFirmware);
			writer.Write((byte) Runlevel);
			writer.Write(ClearFileSystem);
			writer.Write(Length);
			writer.WriteText(FileName);
			writer.WriteText(Version);
			writer.Write((ushort) Data.Length);
			writer.Write(Data);
		}

		protected override void ReadPayload(BinaryReader reader)
		{
			AddressMacTarget = reader.ReadMacAddress();
			IsFirmware       = reader.ReadBoolean();
			Runlevel         = (ENetRunlevel) reader.ReadByte();
			ClearFileSystem  = reader.ReadBoolean();
			Length           = reader.ReadUInt32();
			FileName         = reader.ReadText();
			Version          = reader.ReadText();
			Data             = reader.ReadBytesExactly(reader.ReadUInt16());
		}
	}
}
