/*
 * The handler signature for updates while a connection is being dragged.
 */
namespace Sympholight.Workflow.NetworkUI
{
    public delegate void ConnectionDraggingEventHandler(object sender, ConnectionDraggingEventArgs e);
}
