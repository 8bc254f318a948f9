using System.IO;

namespace Torverex.Devices.ENet.Protocol
{
	/// <summary>
	/// Sets the general settings of the addressed instance.
	/// </summary>
	public class ENetSympholightSetConfiguration : ENetSympholightCommand
	{
		public ENetSympholightSetConfiguration()
			: base(MessageLayer2Sympholight.SympholightSetConfigurationCommand)
		{
		}

		public int EngineFps { get; set; }

		public byte AutoRestoreShow { get; set; }

		public byte AutomaticNodeReplacementMode { get; set; }

		public short MaximumLogFileAge { get; set; }

		/// <summary>
		/// Index of the time zone in the instance's list of time zones.
		/// </summary>
		public int TimezoneIndex { get; set; }

		protected override void WriteCommand(BinaryWriter writer)
		{
			writer.Write(EngineFps);
			writer.Write(AutoRestoreShow);
			writer.Write(AutomaticNodeReplacementMode);
			writer.Write(MaximumLogFileAge);
			writer.Write(TimezoneIndex);
		}

		protected override void ReadCommand(BinaryReader reader)
		{
			EngineFps                    = reader.ReadInt32();
			AutoRestoreShow              = reader.ReadByte();
			AutomaticNodeReplacementMode = reader.ReadByte();
			MaximumLogFileAge            = reader.ReadInt16();
			TimezoneIndex                = reader.ReadInt32();
		}
	}
}
