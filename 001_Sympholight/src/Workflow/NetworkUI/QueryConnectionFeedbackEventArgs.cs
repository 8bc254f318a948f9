using System.Windows;

namespace Sympholight.Workflow.NetworkUI
{
    /// <summary>
    /// Arguments of the query, while a wire is dragged over a connector, whether the wire may end
    /// there; the handler answers in <see cref="ConnectionOk" /> and may give an indicator to show.
    /// </summary>
    public class QueryConnectionFeedbackEventArgs : ConnectionDragEventArgs
    {
        public QueryConnectionFeedbackEventArgs(RoutedEvent routedEvent, object source, object node, object connection, object connector, object draggedOverConnector)
            : base(routedEvent, source, node, connection, connector)
        {
            DraggedOverConnector = draggedOverConnector;
        }

        public object DraggedOverConnector { get; }

        public bool ConnectionOk { get; set; }

        public object FeedbackIndicator { get; set; }
    }
}
