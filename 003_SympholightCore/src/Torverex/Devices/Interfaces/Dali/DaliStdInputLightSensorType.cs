using Torverex.Devices.Configuration.Attributes;

namespace Torverex.Devices.Interfaces.Dali
{
	/// <summary>
	/// The settings of a light sensor instance of a DALI-2 input device (IEC 62386-304).
	/// </summary>
	public static class DaliStdInputLightSensorType
	{
		/// <summary>
		/// The illuminance range in lux the sensor reports over (as the OSRAM sensor's LsLuxMin/LsLuxMax).
		/// </summary>
		public static readonly AttributeDescriptor<int> AttributeLuxMin = new AttributeDescriptor<int>("LuxMin", 0);

		public static readonly AttributeDescriptor<int> AttributeLuxMax = new AttributeDescriptor<int>("LuxMax", 1000);

		/// <summary>
		/// Percent the illuminance must change by to be reported, and the least change in lux.
		/// </summary>
		public static readonly AttributeDescriptor<byte> AttributeHysteresis = new AttributeDescriptor<byte>("Hysteresis", 5);

		public static readonly AttributeDescriptor<byte> AttributeHysteresisMin = new AttributeDescriptor<byte>("HysteresisMin", 5);

		/// <summary>
		/// Seconds between two reports of an unchanged value.
		/// </summary>
		public static readonly AttributeDescriptor<byte> AttributeReportTimer = new AttributeDescriptor<byte>("ReportTimer", 30);

		/// <summary>
		/// Seconds between two events at least.
		/// </summary>
		public static readonly AttributeDescriptor<double> AttributeDeadtimeTimer = new AttributeDescriptor<double>("DeadtimeTimer", 1.0);
	}
}
