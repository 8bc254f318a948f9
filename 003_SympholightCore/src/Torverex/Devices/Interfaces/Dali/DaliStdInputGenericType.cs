using Torverex.Devices.Configuration.Attributes;

namespace Torverex.Devices.Interfaces.Dali
{
	/// <summary>
	/// The settings of a generic instance of a DALI-2 input device (IEC 62386-103).
	/// </summary>
	public static class DaliStdInputGenericType
	{
		/// <summary>
		/// Seconds between two polls of the instance's value.
		/// </summary>
		public static readonly AttributeDescriptor<uint> AttributeValuePollRateInSeconds = new AttributeDescriptor<uint>("ValuePollRateInSeconds", 1);

		/// <summary>
		/// The events the instance sends, one bit per event.
		/// </summary>
		public static readonly AttributeDescriptor<uint> AttributeEventFilter = new AttributeDescriptor<uint>("EventFilter", 0);

		public static readonly AttributeDescriptor<byte> AttributeEventPriority = new AttributeDescriptor<byte>("EventPriority", 4);
	}
}
