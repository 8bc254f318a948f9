using System;
using System.IO;

namespace Torverex.Devices.ENet.Protocol
{
	/// <summary>
	/// The answer to a known-instances request: the ids of all instances the answering side knows,
	/// its own included, in ascending order so that both sides can compare the lists by position.
	/// </summary>
	public class ENetSympholightKnownInstancesResponse : ENetSympholightCommand
	{
		public ENetSympholightKnownInstancesResponse()
			: base(MessageLayer2Sympholight.SympholightKnownInstancesResponse)
		{
		}

		public Guid[] Instances { get; set; } = new Guid[0];

		protected override void WriteCommand(BinaryWriter writer)
		{
			writer.Write((ushort) Instances.Length);
			foreach (var instance in Instances)
				writer.Write(instance);
		}

		protected override void ReadCommand(BinaryReader reader)
		{
			Instances = new Guid[reader.ReadUInt16()];
			for (var i = 0; i < Instances.Length; i++)
				Instances[i] = reader.ReadGuid();
		}
	}
}
