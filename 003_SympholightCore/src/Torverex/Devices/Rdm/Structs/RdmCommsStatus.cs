namespace Torverex.Devices.Rdm.Structs
{
	/// <summary>
	/// The answer of a device to a COMMS_STATUS GET (ANSI E1.20): its counts of faulty RDM messages.
	/// </summary>
	public struct RdmCommsStatus
	{
		public RdmCommsStatus(ushort shortMessage, ushort lengthMismatch, ushort checksumFail)
		{
			ShortMessage = shortMessage;
			LengthMismatch = lengthMismatch;
			ChecksumFail = checksumFail;
		}

		public ushort ShortMessage { get; }

		public ushort LengthMismatch { get; }

		public ushort ChecksumFail { get; }

		public override string ToString()
		{
			return $"{ShortMessage} / {LengthMismatch} / {ChecksumFail}";
		}
	}
}
