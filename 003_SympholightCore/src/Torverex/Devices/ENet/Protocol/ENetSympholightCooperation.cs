using System;
using System.IO;

namespace Torverex.Devices.ENet.Protocol
{
	/// <summary>
	/// Base of the messages the instances of a cooperation exchange to synchronize the data of a
	/// feature handler (data sets, pushed changes, apply times, master election): the sending
	/// instance (the command's session), the transaction the message belongs to and the feature
	/// handler type it is meant for. The layer 2 numbers 21 to 35 of these messages are this
	/// program's own.
	/// </summary>
	public abstract class ENetSympholightCooperation : ENetSympholightCommand
	{
		protected ENetSympholightCooperation(MessageLayer2Sympholight layer2)
			: base(layer2)
		{
		}

		/// <summary>
		/// The sending instance; the same id as the command's session.
		/// </summary>
		public Guid SenderInstanceId
		{
			get => SessionIdentifier;
			set => SessionIdentifier = value;
		}

		public uint TransactionNumber { get; set; }

		public ushort FeatureHandlerType { get; set; }

		protected override void WriteCommand(BinaryWriter writer)
		{
			writer.Write(TransactionNumber);
			writer.Write(FeatureHandlerType);
			WriteCooperation(writer);
		}

		protected override void ReadCommand(BinaryReader reader)
		{
			TransactionNumber  = reader.ReadUInt32();
			FeatureHandlerType = reader.ReadUInt16();
			ReadCooperation(reader);
		}

		protected virtual void WriteCooperation(BinaryWriter writer)
		{
		}

		protected virtual void ReadCooperation(BinaryReader reader)
		{
		}
	}
}
