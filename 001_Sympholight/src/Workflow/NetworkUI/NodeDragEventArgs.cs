using System.Collections;
using System.Windows;

namespace Sympholight.Workflow.NetworkUI
{
    /// <summary>
    /// Base of the arguments of the node drag events: the nodes being dragged.
    /// </summary>
    public class NodeDragEventArgs : RoutedEventArgs
    {
        public NodeDragEventArgs(RoutedEvent routedEvent, object source, ICollection nodes)
            : base(routedEvent, source)
        {
            Nodes = nodes;
        }

        /// <summary>
        /// The nodes (view models of the blocks) being dragged.
        /// </summary>
        public ICollection Nodes { get; }
    }
}
