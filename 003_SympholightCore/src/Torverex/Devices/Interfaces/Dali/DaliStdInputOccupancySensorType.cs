using Torverex.Devices.Configuration.Attributes;

namespace Torverex.Devices.Interfaces.Dali
{
	/// <summary>
	/// The settings of an occupancy sensor instance of a DALI-2 input device (IEC 62386-303):
	/// its timers (seconds) and the events it sends.
	/// </summary>
	public static class DaliStdInputOccupancySensorType
	{
		/// <summary>
		/// Seconds the area stays occupied after the last movement.
		/// </summary>
		public static readonly AttributeDescriptor<double> AttributeHoldTimer = new AttributeDescriptor<double>("HoldTimer", 900.0);

		public static readonly AttributeDescriptor<double> AttributeReportTimer = new AttributeDescriptor<double>("ReportTimer", 20.0);

		public static readonly AttributeDescriptor<double> AttributeDeadtimeTimer = new AttributeDescriptor<double>("DeadtimeTimer", 2.0);

		public static readonly AttributeDescriptor<bool> AttributeEnableOccupiedEvent = new AttributeDescriptor<bool>("EnableOccupiedEvent", true);

		public static readonly AttributeDescriptor<bool> AttributeEnableVacantEvent = new AttributeDescriptor<bool>("EnableVacantEvent", true);

		public static readonly AttributeDescriptor<bool> AttributeEnableRepeatEvent = new AttributeDescriptor<bool>("EnableRepeatEvent", false);

		public static readonly AttributeDescriptor<bool> AttributeEnableMovementEvent = new AttributeDescriptor<bool>("EnableMovementEvent", false);

		public static readonly AttributeDescriptor<bool> AttributeEnableNoMovementEvent = new AttributeDescriptor<bool>("EnableNoMovementEvent", false);
	}
}
