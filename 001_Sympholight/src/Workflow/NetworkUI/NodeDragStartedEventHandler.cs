/*
 * The handler signature for the start of a node drag.
 */
namespace Sympholight.Workflow.NetworkUI
{
    public delegate void NodeDragStartedEventHandler(object sender, NodeDragStartedEventArgs e);
}
