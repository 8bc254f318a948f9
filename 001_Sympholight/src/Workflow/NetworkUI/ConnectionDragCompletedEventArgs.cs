using System.Windows;

namespace Sympholight.Workflow.NetworkUI
{
    /// <summary>
    /// Arguments of the end of a connection drag: the connector the wire was dropped on, or null.
    /// </summary>
    public class ConnectionDragCompletedEventArgs : ConnectionDragEventArgs
    {
        public ConnectionDragCompletedEventArgs(RoutedEvent routedEvent, object source, object node, object connection, object connector, object connectorDraggedOver)
            : base(routedEvent, source, node, connection, connector)
        {
            ConnectorDraggedOver = connectorDraggedOver;
        }

        public object ConnectorDraggedOver { get; }
    }
}
