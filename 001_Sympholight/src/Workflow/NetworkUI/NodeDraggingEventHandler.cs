/*
 * The handler signature for updates while a node is being dragged.
 */
namespace Sympholight.Workflow.NetworkUI
{
    public delegate void NodeDraggingEventHandler(object sender, NodeDraggingEventArgs e);
}
