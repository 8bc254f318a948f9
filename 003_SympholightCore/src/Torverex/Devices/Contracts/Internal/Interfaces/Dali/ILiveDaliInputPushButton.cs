namespace Torverex.Devices.Contracts.Internal.Interfaces.Dali
{
	/// <summary>
	/// A push button instance of a DALI-2 input device (IEC 62386-301). Timers in milliseconds.
	/// </summary>
	public interface ILiveDaliInputPushButton : ILiveDaliInputInstance
	{
		int ShortTimer { get; }

		int DoubleTimer { get; }

		int RepeatTimer { get; }

		/// <summary>
		/// Seconds after which a held button counts as stuck.
		/// </summary>
		int StuckTimer { get; }

		bool IsButtonReleasedEventEnabled { get; }

		bool IsButtonPressedEventEnabled { get; }

		bool IsShortPressEventEnabled { get; }

		bool IsDoublePressEventEnabled { get; }

		bool IsLongPressStartEventEnabled { get; }

		bool IsLongPressRepeatEventEnabled { get; }

		bool IsLongPressStopEventEnabled { get; }

		bool IsButtonStuckFreeEventEnabled { get; }

		void SetShortTimer(int milliseconds);

		void SetDoubleTimer(int milliseconds);

		void SetRepeatTimer(int milliseconds);

		void SetStuckTimer(int seconds);

		void SetEnableButtonReleasedEvent(bool enable);

		void SetEnableButtonPressedEvent(bool enable);

		void SetEnableShortPressEvent(bool enable);

		void SetEnableDoublePressEvent(bool enable);

		void SetEnableLongPressStartEvent(bool enable);

		void SetEnableLongPressRepeatEvent(bool enable);

		void SetEnableLongPressStopEvent(bool enable);

		void SetEnableButtonStuckFreeEvent(bool enable);
	}
}
