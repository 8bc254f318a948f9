using System.Collections;
using System.Windows;

namespace Sympholight.Workflow.NetworkUI
{
    /// <summary>
    /// Arguments of the start of a node drag; a handler may cancel the drag.
    /// </summary>
    public class NodeDragStartedEventArgs : NodeDragEventArgs
    {
        public NodeDragStartedEventArgs(RoutedEvent routedEvent, object source, ICollection nodes)
            : base(routedEvent, source, nodes)
        {
        }

        public bool Cancel { get; set; }
    }
}
