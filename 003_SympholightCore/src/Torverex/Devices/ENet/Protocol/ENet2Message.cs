using System;
using System.Collections.Generic;
using System.IO;

namespace Torverex.Devices.ENet.Protocol
{
	/// <summary>
	/// Base of the ENet2 messages. The wire form is a header (magic "ENT2", layer 1, layer 2,
	/// answer port, sequence, index, count; little endian) followed by the message's payload.
	/// </summary>
	public abstract class ENet2Message : IENet2Message
	{
		public const uint Magic = 0x32544E45;

		public const int HeaderLength = 18;

		/// <summary>
		/// Creates an empty message of the kind given by layer 1 and layer 2; the device infos
		/// read the first payload byte, which tells their kind.
		/// </summary>
		private static readonly Dictionary<MessageLayer1ENet, Func<ushort, BinaryReader, ENet2Message>> Factories = new Dictionary<MessageLayer1ENet, Func<ushort, BinaryReader, ENet2Message>>
		{
			{ MessageLayer1ENet.Global, (layer2, reader) => ENetDeviceInfo.Create((MessageLayer2DeviceInfo) layer2, reader.ReadByte()) },
			{ MessageLayer1ENet.Connection, (layer2, reader) => layer2 == ENetConnectionSelect.Layer2Value ? new ENetConnectionSelect() : layer2 == ENetConnectionBlink.Layer2Value ? (ENet2Message) new ENetConnectionBlink() : null },
			{ MessageLayer1ENet.Dmx, (layer2, reader) => layer2 == ENetDmxData.Layer2Value ? new ENetDmxData() : layer2 == ENetRdmData.Layer2Value ? (ENet2Message) new ENetRdmData() : null },
			{ MessageLayer1ENet.Dali, (layer2, reader) => layer2 == ENetDaliFrame.Layer2Value ? new ENetDaliFrame() : null },
			{ MessageLayer1ENet.Serial, (layer2, reader) => layer2 == ENetSerialData.Layer2Value ? new ENetSerialData() : null },
			{ MessageLayer1ENet.Device, (layer2, reader) => layer2 == ENetDeviceCommand.ResetLayer2 || layer2 == ENetDeviceCommand.SetRunlevelLayer2 ? new ENetDeviceCommand(layer2) : layer2 == ENetFileUploadAnswer.Layer2Value ? (ENet2Message) new ENetFileUploadAnswer() : null },
			{ MessageLayer1ENet.Sympholight, (layer2, reader) => ENetSympholightCommand.Create((MessageLayer2Sympholight) layer2) }
		};

		public MessageLayer1ENet MessageLayer1 { get; set; }

		public ushort Layer2 { get; protected set; }

		public ushort AnswerToSocketPort { get; set; }

		public uint Sequence { get; set; }

		public ushort Index { get; set; }

		public ushort Count { get; set; } = 1;

		public IENet2Message Prepare(ushort answerToSocketPort, uint sequence, ushort index, ushort count)
		{
			AnswerToSocketPort = answerToSocketPort;
			Sequence           = sequence;
			Index              = index;
			Count              = count;
			return this;
		}

		public byte[] ToByteArray()
		{
			using (var stream = new MemoryStream())
			using (var writer = new BinaryWriter(stream))
			{
				writer.Write(Magic);
				writer.Write((ushort) MessageLayer1);
				writer.Write(Layer2);
				writer.Write(AnswerToSocketPort);
				writer.Write(Sequence);
				writer.Write(Index);
				writer.Write(Count);
				WritePayload(writer);
				writer.Flush();
				return stream.ToArray();
			}
		}

		/// <summary>
		/// Reads a received datagram; null when it is no ENet2 message or of a kind this side
		/// does not know.
		/// </summary>
		public static IENet2Message Parse(byte[] buffer, int length)
		{
			if (length < HeaderLength)
				return null;

			using (var reader = new BinaryReader(new MemoryStream(buffer, 0, length)))
			{
				if (reader.ReadUInt32() != Magic)
					return null;

				var layer1 = (MessageLayer1ENet) reader.ReadUInt16();
				var layer2 = reader.ReadUInt16();
				if (!Factories.TryGetValue(layer1, out var factory))
					return null;

				var answerToSocketPort = reader.ReadUInt16();
				var sequence           = reader.ReadUInt32();
				var index              = reader.ReadUInt16();
				var count              = reader.ReadUInt16();
				try
				{
					var message = factory(layer2, reader);
					if (message == null)
						return null;

					message.MessageLayer1 = layer1;
					message.Layer2        = layer2;
					message.Prepare(answerToSocketPort, sequence, index, count);
					message.ReadPayload(reader);
					return message;
				}
				catch (EndOfStreamException)
				{
					return null;
				}
			}
		}

		protected abstract void WritePayload(BinaryWriter writer);

		protected abstract void ReadPayload(BinaryReader reader);
	}
}
