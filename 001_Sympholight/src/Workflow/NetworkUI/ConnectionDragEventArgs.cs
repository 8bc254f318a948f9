using System.Windows;

namespace Sympholight.Workflow.NetworkUI
{
    /// <summary>
    /// Base of the arguments of the connection drag events: the node and connector the wire is
    /// dragged from, and the wire.
    /// </summary>
    public class ConnectionDragEventArgs : RoutedEventArgs
    {
        public ConnectionDragEventArgs(RoutedEvent routedEvent, object source, object node, object connection, object connector)
            : base(routedEvent, source)
        {
            Node = node;
            Connection = connection;
            Connector = connector;
        }

        public object Node { get; }

        public object Connector { get; }

        /// <summary>
        /// The wire being dragged (its view model); set by the handler of the drag start.
        /// </summary>
        public object Connection { get; set; }
    }
}
