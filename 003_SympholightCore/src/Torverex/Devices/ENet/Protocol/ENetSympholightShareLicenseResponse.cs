using System.IO;

namespace Torverex.Devices.ENet.Protocol
{
	/// <summary>
	/// The answer to a licence share request: the result and the shared level, with the hash that proves it.
	/// </summary>
	public class ENetSympholightShareLicenseResponse : ENetSympholightCommand
	{
		public ENetSympholightShareLicenseResponse()
			: base(MessageLayer2Sympholight.SympholightShareLicenseResponse)
		{
		}

		public ENetSympholightCommandResult Result { get; set; }

		public int LicenseLevel { get; set; }

		public long HashValue1 { get; set; }

		public long HashValue2 { get; set; }

		public long HashValue3 { get; set; }

		public long HashValue4 { get; set; }

		protected override void WriteCommand(BinaryWriter writer)
		{
			writer.Write((byte) Result);
			writer.Write(LicenseLevel);
			writer.Write(HashValue1);
			writer.Write(HashValue2);
			writer.Write(HashValue3);
			writer.Write(HashValue4);
		}

		protected override void ReadCommand(BinaryReader reader)
		{
			Result = (ENetSympholightCommandResult) reader.ReadByte();
			LicenseLevel = reader.ReadInt32();
			HashValue1   = reader.ReadInt64();
			HashValue2   = reader.ReadInt64();
			HashValue3   = reader.ReadInt64();
			HashValue4   = reader.ReadInt64();
		}
	}
}
