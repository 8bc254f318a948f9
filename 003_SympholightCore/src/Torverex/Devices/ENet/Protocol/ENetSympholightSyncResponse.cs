using System.IO;

namespace Torverex.Devices.ENet.Protocol
{
	/// <summary>
	/// The time master's answer to a sync request: its clock and engine start time when it
	/// answered, the request's time, and its distance to the master clock in hops.
	/// </summary>
	public class ENetSympholightSyncResponse : ENetSympholightCommand
	{
		public ENetSympholightSyncResponse()
			: base(MessageLayer2Sympholight.SympholightSyncResponse)
		{
		}

		public uint TransactionNumber { get; set; }

		public long Clock { get; set; }

		public long EngineStartTime { get; set; }

		public long RequestTimestamp { get; set; }

		public ushort MasterClockDistance { get; set; }

		protected override void WriteCommand(BinaryWriter writer)
		{
			writer.Write(TransactionNumber);
			writer.Write(Clock);
			writer.Write(EngineStartTime);
			writer.Write(RequestTimestamp);
			writer.Write(MasterClockDistance);
		}

		protected override void ReadCommand(BinaryReader reader)
		{
			TransactionNumber   = reader.ReadUInt32();
			Clock               = reader.ReadInt64();
			EngineStartTime     = reader.ReadInt64();
			RequestTimestamp    = reader.ReadInt64();
			MasterClockDistance = reader.ReadUInt16();
		}
	}
}
