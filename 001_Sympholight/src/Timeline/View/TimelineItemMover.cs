using System.Collections.Generic;

namespace Sympholight.Timeline.View
{
    /// <summary>
    /// The item moves and resizes a timeline track asks for while the mouse drags its items. The
    /// moves themselves are <see cref="EditUtility"/>'s (snapping, docking, minimal sizes); this
    /// class keeps the mode and the seam of the current manipulation, which the track sets when a
    /// manipulation starts.
    /// </summary>
    internal static class TimelineItemMover
    {
        internal static ItemMoveMode MoveMode { get; set; } = ItemMoveMode.Overwrite;

        /// <summary>
        /// The position of the seam (item start, end or the border of two items) the current
        /// manipulation started at.
        /// </summary>
        internal static long Separator { get; set; }

        internal static void MoveItem(TimelineEffectItem item, long position, IList<long> snapPositions)
        {
            EditUtility.MoveItem(item, position, snapPositions);
        }

        internal static void MoveSelection(long offset, IList<long> snapPositions)
        {
            EditUtility.MoveSelection(offset, snapPositions ?? new List<long>());
        }

        internal static void ResizeLeft(TimelineEffectItem item, long position, IList<long> snapPositions, bool moveOffset)
        {
            EditUtility.ResizeStart(item, position, snapPositions, moveOffset);
        }

        internal static void ResizeRight(TimelineEffectItem item, long position, IList<long> snapPositions)
        {
            EditUtility.ResizeEnd(item, position, snapPositions);
        }

        /// <summary>
        /// Moves the border of two joined items; their total span stays the same.
        /// </summary>
        internal static void MoveJoint(TimelineEffectItem first, TimelineEffectItem second, long position, List<long> snapPositions)
        {
            EditUtility.ResizeBorder(first, second, position, snapPositions);
        }

        /// <summary>
        /// Moves the border of two items and shifts the items after it with it.
        /// </summary>
        internal static void ResizePair(TimelineEffectItem first, TimelineEffectItem second, long position, IList<long> snapPositions)
        {
            EditUtility.ResizeBorderAndShift(first, second, position, snapPositions);
        }

        /// <summary>
        /// Shifts an item by a time difference (inserting or removing time at a position).
        /// </summary>
        internal static void ShiftItem(TimelineEffectItem item, long offset)
        {
            EditUtility.MoveItemBy(item, offset);
        }
    }
}
