namespace Torverex.Contracts.Internal.KeyValueStore
{
    /// <summary>
    /// How a render engine merges the values several sources give one channel; stored in the
    /// engine configuration by member name.
    /// </summary>
    public enum ChannelMergeMethod
    {
        DynamicPriorityBlending,
        HighestTakesPrecedence,
        LowestTakesPrecedence,
        StaticPriorityBlending
    }
}
