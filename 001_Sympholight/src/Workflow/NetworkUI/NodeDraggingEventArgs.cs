using System.Collections;
using System.Windows;

namespace Sympholight.Workflow.NetworkUI
{
    /// <summary>
    /// Arguments of each step of a node drag: how far the nodes moved since the last step.
    /// </summary>
    public class NodeDraggingEventArgs : NodeDragEventArgs
    {
        public NodeDraggingEventArgs(RoutedEvent routedEvent, object source, ICollection nodes, double horizontalChange, double verticalChange)
            : base(routedEvent, source, nodes)
        {
            HorizontalChange = horizontalChange;
            VerticalChange = verticalChange;
        }

        public double HorizontalChange { get; }

        public double VerticalChange { get; }
    }
}
