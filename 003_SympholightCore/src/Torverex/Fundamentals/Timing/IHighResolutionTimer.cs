using System;

namespace Torverex.Fundamentals.Timing
{
	/// <summary>
	/// Periodic timer with a period in milliseconds; Tick is raised on the timer's own thread.
	/// </summary>
	public interface IHighResolutionTimer
	{
		int Period { get; set; }

		bool IsRunning { get; }

		event EventHandler Tick;

		void Start();

		void Stop();
	}
}
