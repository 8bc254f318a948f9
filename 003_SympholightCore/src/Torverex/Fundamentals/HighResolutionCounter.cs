using System.Diagnostics;

namespace Torverex.Fundamentals
{
	/// <summary>
	/// Monotonic time of the process, read from the performance counter.
	/// </summary>
	public static class HighResolutionCounter
	{
		private static readonly Stopwatch Stopwatch = Stopwatch.StartNew();

		public static long Microseconds => Stopwatch.ElapsedTicks * 1000000L / Stopwatch.Frequency;
	}
}
