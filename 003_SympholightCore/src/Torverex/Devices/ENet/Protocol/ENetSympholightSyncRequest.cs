using System.IO;

namespace Torverex.Devices.ENet.Protocol
{
	/// <summary>
	/// Asks the addressed instance (the chosen time master) for its engine clock; the request's
	/// own time comes back in the answer, so that the asking side can take off half the round
	/// trip.
	/// </summary>
	public class ENetSympholightSyncRequest : ENetSympholightCommand
	{
		public ENetSympholightSyncRequest()
			: base(MessageLayer2Sympholight.SympholightSyncRequest)
		{
		}

		public uint TransactionNumber { get; set; }

		/// <summary>
		/// When the request was sent, in microseconds of the asking instance's counter.
		/// </summary>
		public long RequestTimestamp { get; set; }

		protected override void WriteCommand(BinaryWriter writer)
		{
			writer.Write(TransactionNumber);
			writer.Write(RequestTimestamp);
		}

		protected override void ReadCommand(BinaryReader reader)
		{
			TransactionNumber = reader.ReadUInt32();
			RequestTimestamp  = reader.ReadInt64();
		}
	}
}
