namespace Sympholight.Workflow.ViewModel
{
    /// <summary>
    /// Input is zero, so an unset connector type reads as an input.
    /// </summary>
    public enum ConnectorType
    {
        Input,
        Output
    }
}
