/*
 * The handler signature for the end of a node drag.
 */
namespace Sympholight.Workflow.NetworkUI
{
    public delegate void NodeDragCompletedEventHandler(object sender, NodeDragCompletedEventArgs e);
}
