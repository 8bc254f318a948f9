namespace Sympholight.Workflow.NetworkUI
{
    /// <summary>
    /// The kind of workflow editor tab a sub-workflow is pasted into: a workflow tab, or a video
    /// workflow tab, where each pasted block and template gets a new id and the paste offset.
    /// </summary>
    public enum TabView
    {
        Workflow,
        VideoWorkflow
    }
}
