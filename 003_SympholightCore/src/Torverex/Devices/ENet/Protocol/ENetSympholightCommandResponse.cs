using System.IO;

namespace Torverex.Devices.ENet.Protocol
{
	/// <summary>
	/// The answer of an instance to a signed command: which command, and its result.
	/// </summary>
	public class ENetSympholightCommandResponse : ENetSympholightCommand
	{
		public ENetSympholightCommandResponse()
			: base(MessageLayer2Sympholight.SympholightCommandResponse)
		{
		}

		public MessageLayer2Sympholight CommandType { get; set; }

		public ENetSympholightCommandResult Result { get; set; }

		protected override void WriteCommand(BinaryWriter writer)
		{
			writer.Write((ushort) CommandType);
			writer.Write((byte) Result);
		}

		protected override void ReadCommand(BinaryReader reader)
		{
			CommandType = (MessageLayer2Sympholight) reader.ReadUInt16();
			Result      = (ENetSympholightCommandResult) reader.ReadByte();
		}
	}
}
