namespace Sympholight.Workflow.NetworkUI
{
    /// <summary>
    /// AdornerEventHandler
    /// </summary>
    /// <param name="sender">sender</param>
    /// <param name="e">AdornerEventArgs</param>
    public delegate void AdornerEventHandler(object sender, AdornerEventArgs e);
}
