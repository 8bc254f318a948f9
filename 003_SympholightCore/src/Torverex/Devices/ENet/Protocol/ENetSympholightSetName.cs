using System.IO;

namespace Torverex.Devices.ENet.Protocol
{
	/// <summary>
	/// Renames the addressed instance.
	/// </summary>
	public class ENetSympholightSetName : ENetSympholightCommand
	{
		public ENetSympholightSetName()
			: base(MessageLayer2Sympholight.SympholightSetNameCommand)
		{
		}

		public string DeviceName { get; set; } = string.Empty;

		protected override void WriteCommand(BinaryWriter writer) => writer.WriteText(DeviceName);

		protected override void ReadCommand(BinaryReader reader) => DeviceName = reader.ReadText();
	}
}
