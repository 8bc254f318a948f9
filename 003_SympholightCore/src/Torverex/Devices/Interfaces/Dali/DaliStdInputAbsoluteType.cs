using Torverex.Devices.Configuration.Attributes;

namespace Torverex.Devices.Interfaces.Dali
{
	/// <summary>
	/// The settings of an absolute input instance of a DALI-2 input device (IEC 62386-302).
	/// </summary>
	public static class DaliStdInputAbsoluteType
	{
		/// <summary>
		/// Seconds between two reports of an unchanged value.
		/// </summary>
		public static readonly AttributeDescriptor<double> AttributeReportTimer = new AttributeDescriptor<double>("ReportTimer", 30.0);

		/// <summary>
		/// Seconds between two events at least.
		/// </summary>
		public static readonly AttributeDescriptor<double> AttributeDeadtimeTimer = new AttributeDescriptor<double>("DeadtimeTimer", 0.1);
	}
}
