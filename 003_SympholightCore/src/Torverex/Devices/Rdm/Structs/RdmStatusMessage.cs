using Torverex.Devices.Rdm.Enum;

namespace Torverex.Devices.Rdm.Structs
{
	/// <summary>
	/// One status message of an RDM device (ANSI E1.20, STATUS_MESSAGES): the sub-device it is
	/// about, its type, its status message id and two data values.
	/// </summary>
	public struct RdmStatusMessage
	{
		public RdmStatusMessage(ushort subDevice, RdmStatusMessageType statusType, ushort messageId, short data1, short data2)
		{
			SubDevice = subDevice;
			StatusType = statusType;
			MessageId = messageId;
			Data1 = data1;
			Data2 = data2;
		}

		public ushort SubDevice { get; }

		public RdmStatusMessageType StatusType { get; }

		public ushort MessageId { get; }

		public short Data1 { get; }

		public short Data2 { get; }

		public override string ToString()
		{
			return $"0x{MessageId:X4} ({Data1}, {Data2}), sub-device {SubDevice}";
		}
	}
}
