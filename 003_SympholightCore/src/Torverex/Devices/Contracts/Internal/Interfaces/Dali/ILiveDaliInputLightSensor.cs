namespace Torverex.Devices.Contracts.Internal.Interfaces.Dali
{
	/// <summary>
	/// A light sensor instance of a DALI-2 input device (IEC 62386-304).
	/// </summary>
	public interface ILiveDaliInputLightSensor : ILiveDaliInputInstance
	{
		/// <summary>
		/// Seconds between two events at least.
		/// </summary>
		double DeadtimeTimer { get; }

		/// <summary>
		/// Seconds between two reports of an unchanged value.
		/// </summary>
		int ReportTimer { get; }

		/// <summary>
		/// Percent the illuminance must change by to be reported.
		/// </summary>
		int Hysteresis { get; }

		/// <summary>
		/// Lux the illuminance must change by at least to be reported.
		/// </summary>
		int HysteresisMin { get; }

		void SetDeadtimeTimer(double seconds);

		void SetReportTimer(int seconds);

		void SetHysteresis(int percent);

		void SetHysteresisMin(int lux);
	}
}
