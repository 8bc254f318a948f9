using System.Windows;

namespace Sympholight.Workflow.NetworkUI
{
    /// <summary>
    /// Arguments of the start of a connection drag; the handler sets the new wire in
    /// <see cref="ConnectionDragEventArgs.Connection" />.
    /// </summary>
    public class ConnectionDragStartedEventArgs : ConnectionDragEventArgs
    {
        public ConnectionDragStartedEventArgs(RoutedEvent routedEvent, object source, object node, object connector)
            : base(routedEvent, source, node, null, connector)
        {
        }
    }
}
