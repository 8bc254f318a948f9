namespace Torverex.Devices.Contracts.Internal.Interfaces.Dali
{
	/// <summary>
	/// One instance of a DALI-2 input device (IEC 62386-103), with the settings it reported.
	/// </summary>
	public interface ILiveDaliInputInstance : ILiveDaliInput
	{
		int ValuePollRateInSeconds { get; }

		int Resolution { get; }

		/// <summary>
		/// Which events the instance sends, one bit per event.
		/// </summary>
		int EventFilter { get; }

		int EventPriority { get; }

		void SetValuePollRateInSeconds(int seconds);

		void SetResolution(int resolution);

		void SetEventFilter(int eventFilter);

		void SetEventPriority(int eventPriority);
	}
}
