/*
 * Pairs two neighbouring timeline items and reports whether they touch and how much free time lies
 * between them. Either item may be null, which counts as not connected and as an open side.
 */
using System.Windows.Controls;

namespace Sympholight.Timeline.View
{
    internal sealed class ItemConnection
    {
        private readonly TimelineConnectedItem _leftItem;
        private readonly TimelineConnectedItem _rightItem;

        public ItemConnection(TimelineConnectedItem leftItem, TimelineConnectedItem rightItem)
        {
            _leftItem = leftItem;
            _rightItem = rightItem;
        }

        /// <summary>
        /// Gets the item on the left side if any, null otherwise.
        /// </summary>
        public TimelineConnectedItem LeftItem
        {
            get { return _leftItem; }
        }

        /// <summary>
        /// Gets the item on the right side if any, null otherwise.
        /// </summary>
        public TimelineConnectedItem RightItem
        {
            get { return _rightItem; }
        }

        public bool IsConnected()
        {
            // True only when both items exist and the right one starts exactly where the left
            // ends; any gap or overlap gives false.
            if (this.LeftItem != null && this.RightItem != null)
                return RightItem.Start == LeftItem.End;
            else
                return false;
        }
        
        public long GetSpace()
        {
            TimelineConnectedItem leftItem = this.LeftItem;
            TimelineConnectedItem rightItem = this.RightItem;
            if (leftItem == null && rightItem == null)
                return 0;
            // With no left item, the gap runs from time 0 to the right item's start; with no right
            // item, the constant 0xffff is returned. For example, a left End of 40 and a right
            // Start of 55 give 15, and overlapping items give a negative result.
            if (leftItem == null)
                return rightItem.Start;
            if (rightItem == null)
                return 0xffff;
            return rightItem.Start - leftItem.End;
        }
    }
}
