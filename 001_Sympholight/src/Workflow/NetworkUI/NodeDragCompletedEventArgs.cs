using System.Collections;
using System.Windows;

namespace Sympholight.Workflow.NetworkUI
{
    /// <summary>
    /// Arguments of the end of a node drag.
    /// </summary>
    public class NodeDragCompletedEventArgs : NodeDragEventArgs
    {
        public NodeDragCompletedEventArgs(RoutedEvent routedEvent, object source, ICollection nodes)
            : base(routedEvent, source, nodes)
        {
        }
    }
}
