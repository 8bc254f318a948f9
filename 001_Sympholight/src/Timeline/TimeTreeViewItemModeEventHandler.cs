using Sympholight.Timeline.View;
using Sympholight.Timeline.Control;

namespace Sympholight.Timeline
{
    /// <summary>
    /// Event handler for mode-related events invoked by <see cref="TimeTreeViewItem"/>.
    /// </summary>
    /// <param name="sender">The sender.</param>
    /// <param name="args">The <see cref="TimeTreeViewItemModeEventArgs"/> instance containing the event data.</param>
    public delegate void TimeTreeViewItemModeEventHandler(object sender, TimeTreeViewItemModeEventArgs args);
}
