namespace Torverex.Devices.ENet.Protocol
{
	/// <summary>
	/// An ENet2 message: its kind, the header set by <see cref="Prepare"/> and its wire form.
	/// </summary>
	public interface IENet2Message
	{
		MessageLayer1ENet MessageLayer1 { get; }

		ushort Layer2 { get; }

		/// <summary>
		/// The UDP port on which the sender wants to be answered.
		/// </summary>
		ushort AnswerToSocketPort { get; }

		uint Sequence { get; }

		ushort Index { get; }

		ushort Count { get; }

		/// <summary>
		/// Sets the header for sending: answer port, sequence number and the position of this
		/// message in a series of count messages.
		/// </summary>
		IENet2Message Prepare(ushort answerToSocketPort, uint sequence, ushort index, ushort count);

		byte[] ToByteArray();
	}
}
