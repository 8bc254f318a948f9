using Sympholight.Timeline.View;
using Sympholight.Timeline.Control;

namespace Sympholight.Timeline
{
    /// <summary>
    /// Event handler for drag-drop events from the time line control.
    /// </summary>
    /// <param name="sender">The sender.</param>
    /// <param name="args">The <see cref="TimelineDragDropEventArgs"/> instance containing the event data.</param>
    public delegate void TimelineDragDropEventHandler(object sender, TimelineDragDropEventArgs args);
}
