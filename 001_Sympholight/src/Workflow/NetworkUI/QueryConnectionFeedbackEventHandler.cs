/*
 * The handler signature for feedback queries about a possible connection.
 */
namespace Sympholight.Workflow.NetworkUI
{
    public delegate void QueryConnectionFeedbackEventHandler(object sender, QueryConnectionFeedbackEventArgs e);
}
