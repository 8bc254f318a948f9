using Torverex.Devices.Contracts.Internal.Interfaces.Dali.Model;

namespace Torverex.Devices.Contracts.Internal.Interfaces.Dali
{
	/// <summary>
	/// An absolute input instance (rotary or switch) of a DALI-2 input device (IEC 62386-302).
	/// </summary>
	public interface ILiveDaliInputAbsolute : ILiveDaliInputInstance
	{
		DaliStdInputAbsoluteMode Mode { get; }

		/// <summary>
		/// Seconds between two events at least.
		/// </summary>
		double DeadtimeTimer { get; }

		/// <summary>
		/// Seconds between two reports of an unchanged value.
		/// </summary>
		int ReportTimer { get; }

		void SetMode(DaliStdInputAbsoluteMode mode);

		void SetDeadtimeTimer(double seconds);

		void SetReportTimer(int seconds);
	}
}
