using System;
using System.IO;

namespace Torverex.Devices.ENet.Protocol
{
	/// <summary>
	/// The answer to a challenge request: the challenge with which the asking instance signs its
	/// next commands.
	/// </summary>
	public class ENetSympholightChallengeResponse : ENetSympholightCommand
	{
		public ENetSympholightChallengeResponse()
			: base(MessageLayer2Sympholight.SympholightChallengeResponse)
		{
		}

		public Guid Challenge { get; set; }

		protected override void WriteCommand(BinaryWriter writer) => writer.Write(Challenge);

		protected override void ReadCommand(BinaryReader reader) => Challenge = reader.ReadGuid();
	}
}
