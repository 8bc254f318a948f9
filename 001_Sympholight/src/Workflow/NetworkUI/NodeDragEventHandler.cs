/*
 * The handler signature for node drag events.
 */
namespace Sympholight.Workflow.NetworkUI
{
    public delegate void NodeDragEventHandler(object sender, NodeDragEventArgs e);
}
