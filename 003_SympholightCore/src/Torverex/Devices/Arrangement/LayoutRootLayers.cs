using System;

namespace Torverex.Devices.Arrangement
{
    /// <summary>
    /// The root layers of a layout, combined to tell which of them are visible or locked.
    /// </summary>
    [Flags]
    public enum LayoutRootLayers
    {
        Venue = 1,
        CanvasImages = 2,
        CanvasLabels = 4,
        Aim = 8,
        Effect = 16
    }
}
