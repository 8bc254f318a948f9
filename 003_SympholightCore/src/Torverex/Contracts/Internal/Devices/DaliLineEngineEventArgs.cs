using System;

namespace Torverex.Contracts.Internal.Devices
{
	/// <summary>
	/// The state of a DALI line engine changed (connected, scanning, ready, ...).
	/// </summary>
	public sealed class DaliLineEngineEventArgs : System.EventArgs
	{
		public enum DaliLineEngineEventType
		{
			Connected,
			Disconnected,
			Scanning,
			ScanningBallasts,
			ScanningInputs,
			Addressing,
			AddressingBallasts,
			AddressingInputs,
			Initializing,
			Ready
		}

		/// <summary>
		/// How far a step has come, between Minimum and Maximum.
		/// </summary>
		public sealed class ProgressInfo
		{
			public ProgressInfo(double progress, double minimum, double maximum)
			{
				Progress = progress;
				Minimum = minimum;
				Maximum = maximum;
			}

			public double Progress { get; }

			public double Minimum { get; }

			public double Maximum { get; }
		}

		public DaliLineEngineEventArgs(DaliLineEngineEventType eventType, ProgressInfo progress = null)
		{
			EventType = eventType;
			Progress = progress ?? new ProgressInfo(0, 0, 0);
		}

		public DaliLineEngineEventType EventType { get; }

		public ProgressInfo Progress { get; }
	}
}
