using System;
using System.Windows.Controls;
using System.Windows.Input;

namespace Sympholight.Timeline.View
{
    /// <summary>
    /// The strip above the timeline's tracks: pressing it starts a cursor manipulation and sets the
    /// cursor to the pointer; the registered cursor then takes the mouse, so the drag goes on, and
    /// ends, as a drag of the cursor itself.
    /// </summary>
    internal class PartitionTrack : System.Windows.Controls.Control
    {
        private TimelineCursor cursor;

        internal event Action SetCursor;

        internal event Action StartCursorManipulation;

        internal void RegisterCursor(TimelineCursor timelineCursor)
        {
            this.cursor = timelineCursor;
        }

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);
            this.StartCursorManipulation?.Invoke();
            this.SetCursor?.Invoke();
            this.cursor?.CaptureMouse();
            e.Handled = true;
        }
    }
}
