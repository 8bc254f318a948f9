using System;
using System.Collections.Generic;

namespace Torverex.Devices.Arrangement
{
    /// <summary>
    /// Names the elements of a layout that were moved, rotated or scaled.
    /// </summary>
    public sealed class LayoutElementsChangedEventArgs : EventArgs
    {
        public LayoutElementsChangedEventArgs(IReadOnlyList<LayoutElement> elements)
        {
            Elements = elements;
        }

        public IReadOnlyList<LayoutElement> Elements { get; }
    }
}
