using System;

namespace Sympholight.ActionPad
{
    /// <summary>
    /// The editor page's zoom changed to <see cref="Percentage"/> percent.
    /// </summary>
    public class ZoomUpdateEventArgs : EventArgs
    {
        public ZoomUpdateEventArgs(int percentage)
        {
            Percentage = percentage;
        }

        public int Percentage { get; }
    }
}
