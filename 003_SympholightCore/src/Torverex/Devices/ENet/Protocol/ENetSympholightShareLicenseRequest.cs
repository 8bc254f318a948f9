using System.IO;

namespace Torverex.Devices.ENet.Protocol
{
	/// <summary>
	/// Asks the addressed instance to share its licence level; signed by the hash over the token data and the level.
	/// </summary>
	public class ENetSympholightShareLicenseRequest : ENetSympholightCommand
	{
		public ENetSympholightShareLicenseRequest()
			: base(MessageLayer2Sympholight.SympholightShareLicenseRequest)
		{
		}

		public int LicenseLevel { get; set; }

		public long HashValue1 { get; set; }

		public long HashValue2 { get; set; }

		public long HashValue3 { get; set; }

		public long HashValue4 { get; set; }

		protected override void WriteCommand(BinaryWriter writer)
		{
			writer.Write(LicenseLevel);
			writer.Write(HashValue1);
			writer.Write(HashValue2);
			writer.Write(HashValue3);
			writer.Write(HashValue4);
		}

		protected override void ReadCommand(BinaryReader reader)
		{
			LicenseLevel = reader.ReadInt32();
			HashValue1   = reader.ReadInt64();
			HashValue2   = reader.ReadInt64();
			HashValue3   = reader.ReadInt64();
			HashValue4   = reader.ReadInt64();
		}
	}
}
