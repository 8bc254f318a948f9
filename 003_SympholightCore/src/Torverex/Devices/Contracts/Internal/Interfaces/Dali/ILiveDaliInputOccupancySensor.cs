namespace Torverex.Devices.Contracts.Internal.Interfaces.Dali
{
	/// <summary>
	/// An occupancy sensor instance of a DALI-2 input device (IEC 62386-303).
	/// </summary>
	public interface ILiveDaliInputOccupancySensor : ILiveDaliInputInstance
	{
		/// <summary>
		/// Seconds between two events at least.
		/// </summary>
		double DeadtimeTimer { get; }

		/// <summary>
		/// Seconds between two reports of an unchanged state.
		/// </summary>
		int ReportTimer { get; }

		/// <summary>
		/// Seconds the area stays occupied after the last movement.
		/// </summary>
		int HoldTimer { get; }

		bool IsOccupiedEventEnabled { get; }

		bool IsVacantEventEnabled { get; }

		bool IsRepeatEventEnabled { get; }

		bool IsMovementEventEnabled { get; }

		bool IsNoMovementEventEnabled { get; }

		void SetDeadtimeTimer(double seconds);

		void SetReportTimer(int seconds);

		void SetHoldTimer(int seconds);

		void SetEnableOccupiedEvent(bool enable);

		void SetEnableVacantEvent(bool enable);

		void SetEnableRepeatEvent(bool enable);

		void SetEnableMovementEvent(bool enable);

		void SetEnableNoMovementEvent(bool enable);
	}
}
