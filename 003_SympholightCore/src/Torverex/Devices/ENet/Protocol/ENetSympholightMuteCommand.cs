using System.IO;

namespace Torverex.Devices.ENet.Protocol
{
	/// <summary>
	/// Mutes (DoMute 1) or unmutes (0) the output of the addressed instance.
	/// </summary>
	public class ENetSympholightMuteCommand : ENetSympholightCommand
	{
		public ENetSympholightMuteCommand()
			: base(MessageLayer2Sympholight.SympholightMuteCommand)
		{
		}

		public byte DoMute { get; set; }

		protected override void WriteCommand(BinaryWriter writer) => writer.Write(DoMute);

		protected override void ReadCommand(BinaryReader reader) => DoMute = reader.ReadByte();
	}
}
