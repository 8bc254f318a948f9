using System.Collections.Generic;

namespace Sympholight.Timeline.View
{
    /// <summary>
    /// List helpers of the timeline's snap positions.
    /// </summary>
    internal static class ListHelper
    {
        /// <summary>
        /// A new list with each position once, in the order of first occurrence.
        /// </summary>
        internal static List<long> RemoveDuplicates(this List<long> positions)
        {
            var seen = new HashSet<long>();
            var result = new List<long>(positions.Count);
            foreach (long position in positions)
            {
                if (seen.Add(position))
                {
                    result.Add(position);
                }
            }

            return result;
        }
    }
}
