using System.Windows;

namespace Sympholight.Workflow.NetworkUI
{
    /// <summary>
    /// Arguments of each step of a connection drag.
    /// </summary>
    public class ConnectionDraggingEventArgs : ConnectionDragEventArgs
    {
        public ConnectionDraggingEventArgs(RoutedEvent routedEvent, object source, object node, object connection, object connector)
            : base(routedEvent, source, node, connection, connector)
        {
        }
    }
}
