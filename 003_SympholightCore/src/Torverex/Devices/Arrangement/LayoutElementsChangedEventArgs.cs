using System;
using System.Collections.Generic;

namespace Torverex.Devices.Arrangement
{
    /// <summary>
    /// Names the elements of a layout that were moved, rotated or scaled, and their indices in the
    /// layout.
    /// </summary>
    public sealed class LayoutElementsChangedEventArgs : EventArgs
    {
        public LayoutElementsChangedEventArgs(IReadOnlyList<LayoutElement> elements, IList<int> affectedItems)
        {
            Elements = elements;
            AffectedItems = affectedItems;
        }

        public IReadOnlyList<LayoutElement> Elements { get; }

        public IList<int> AffectedItems { get; }
    }
}
