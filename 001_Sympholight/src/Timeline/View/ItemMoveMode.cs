namespace Sympholight.Timeline.View
{
    /// <summary>
    /// How the timeline's item mover treats the neighbours of an item it moves or resizes:
    /// Overwrite (the default, set again when a manipulation ends), Adjustment (a joined
    /// neighbour follows) and Insert (the following items are pushed on).
    /// </summary>
    internal enum ItemMoveMode
    {
        Overwrite,
        Adjustment,
        Insert
    }
}
