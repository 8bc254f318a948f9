using Torverex.Devices.Configuration.Attributes;

namespace Torverex.Devices.Interfaces.Dali
{
	/// <summary>
	/// The settings of a push button instance of a DALI-2 input device (IEC 62386-301): its
	/// timers (milliseconds; the stuck timer in seconds) and the events it sends.
	/// </summary>
	public static class DaliStdInputPushButtonType
	{
		public static readonly AttributeDescriptor<uint> AttributeShortTimer = new AttributeDescriptor<uint>("ShortTimer", 500);

		public static readonly AttributeDescriptor<uint> AttributeDoubleTimer = new AttributeDescriptor<uint>("DoubleTimer", 0);

		public static readonly AttributeDescriptor<uint> AttributeRepeatTimer = new AttributeDescriptor<uint>("RepeatTimer", 160);

		public static readonly AttributeDescriptor<uint> AttributeStuckTimer = new AttributeDescriptor<uint>("StuckTimer", 20);

		public static readonly AttributeDescriptor<bool> AttributeEnableButtonReleasedEvent = new AttributeDescriptor<bool>("EnableButtonReleasedEvent", false);

		public static readonly AttributeDescriptor<bool> AttributeEnableButtonPressedEvent = new AttributeDescriptor<bool>("EnableButtonPressedEvent", false);

		public static readonly AttributeDescriptor<bool> AttributeEnableShortPressEvent = new AttributeDescriptor<bool>("EnableShortPressEvent", true);

		public static readonly AttributeDescriptor<bool> AttributeEnableDoublePressEvent = new AttributeDescriptor<bool>("EnableDoublePressEvent", false);

		public static readonly AttributeDescriptor<bool> AttributeEnableLongPressStartEvent = new AttributeDescriptor<bool>("EnableLongPressStartEvent", true);

		public static readonly AttributeDescriptor<bool> AttributeEnableLongPressRepeatEvent = new AttributeDescriptor<bool>("EnableLongPressRepeatEvent", true);

		public static readonly AttributeDescriptor<bool> AttributeEnableLongPressStopEvent = new AttributeDescriptor<bool>("EnableLongPressStopEvent", true);

		public static readonly AttributeDescriptor<bool> AttributeEnableButtonStuckFreeEvent = new AttributeDescriptor<bool>("EnableButtonStuckFreeEvent", false);
	}
}
