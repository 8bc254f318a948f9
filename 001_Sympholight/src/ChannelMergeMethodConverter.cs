using System.Collections.Generic;
using Torverex.Contracts.Internal.KeyValueStore;

namespace Sympholight
{
    /// <summary>
    /// The texts the distributed lighting settings show for the channel merge methods, both ways.
    /// The product's display texts are not in this tree: each text is the method's name.
    /// </summary>
    public static class ChannelMergeMethodConverter
    {
        public static readonly string DynamicPriorityBlending = ChannelMergeMethod.DynamicPriorityBlending.ToString();
        public static readonly string HighestTakesPrecedence = ChannelMergeMethod.HighestTakesPrecedence.ToString();
        public static readonly string LowestTakesPrecedence = ChannelMergeMethod.LowestTakesPrecedence.ToString();
        public static readonly string StaticPriorityBlending = ChannelMergeMethod.StaticPriorityBlending.ToString();

        public static readonly Dictionary<ChannelMergeMethod, string> MethodToStringMapping = new Dictionary<ChannelMergeMethod, string>
        {
            { ChannelMergeMethod.DynamicPriorityBlending, DynamicPriorityBlending },
            { ChannelMergeMethod.HighestTakesPrecedence, HighestTakesPrecedence },
            { ChannelMergeMethod.LowestTakesPrecedence, LowestTakesPrecedence },
            { ChannelMergeMethod.StaticPriorityBlending, StaticPriorityBlending }
        };

        public static readonly Dictionary<string, ChannelMergeMethod> StringToMethodMapping = new Dictionary<string, ChannelMergeMethod>
        {
            { DynamicPriorityBlending, ChannelMergeMethod.DynamicPriorityBlending },
            { HighestTakesPrecedence, ChannelMergeMethod.HighestTakesPrecedence },
            { LowestTakesPrecedence, ChannelMergeMethod.LowestTakesPrecedence },
            { StaticPriorityBlending, ChannelMergeMethod.StaticPriorityBlending }
        };
    }
}
