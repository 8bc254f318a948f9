/*
 * The handler signature for the start of a connection drag.
 */
namespace Sympholight.Workflow.NetworkUI
{
    public delegate void ConnectionDragStartedEventHandler(object sender, ConnectionDragStartedEventArgs e);
}
