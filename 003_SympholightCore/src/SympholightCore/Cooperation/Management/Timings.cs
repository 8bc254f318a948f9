using System;

namespace SympholightCore.Cooperation.Management
{
    /// <summary>
    /// Static class <c>Timings</c> creates suggestions for apply times and timeouts.
    /// </summary>

    public static class Timings
    {
        internal static int DebounceTime;
        internal static int ForceTimeoutOffset;
        internal static int MessageBunchTime;
        internal static int HashCheckOffset;
        internal static int MinimumRenderDelay;
        internal static int AdvanceRenderMultiplier;
        internal static int ShortRenderDelay;
        internal static int MediumRenderDelay;
        internal static int LongRenderDelay;
        /// <summary>
        /// Gets a suggestion for an apply time.
        /// </summary>
        public static ulong GetApplyTimeSuggestion(int retry, long offset, long position)
        {
            // Offsets above 50000 ignore the retry count and give a fixed lead of 8000. Otherwise
            // the lead grows by 8000 per retry plus the absolute offset capped at 50000. Example:
            // retry 1 and offset -2000 give position + 18000.
            return offset > 50000 ? (ulong)(position + 8000L) : (ulong)position + (ulong)((retry + 1) * 8000) + (ulong)Math.Min(Math.Abs(offset), 50000L);
        }
        /// <summary>
        /// Gets a suggestion for a data collection timeout.
        /// </summary>
        public static uint GetTimeout(long applyTime, long position, uint instanceCount)
        {
            // The fallback is 60 for every started group of five instances. Example: 7 instances
            // give 120.
            uint num = instanceCount / 5U + 1U;
            long num2 = ((applyTime - position) / 1000L + 3L) * instanceCount;
            // Values of 30 or less, or above 300, fall back to the group value. Example: a gap of
            // 5000, with 4 instances, gives (5 + 3) * 4 = 32.
            return num2 <= 30L || num2 > 300L ? 60U * num : (uint)num2;
        }
    }
}
