/*
 * The handler signature for the end of a connection drag.
 */
namespace Sympholight.Workflow.NetworkUI
{
    public delegate void ConnectionDragCompletedEventHandler(object sender, ConnectionDragCompletedEventArgs e);
}
