namespace Sympholight.Workflow.NetworkUI
{
    /// <summary>
    /// Inside is zero, so an unset placement puts the adorner inside the element.
    /// </summary>
    public enum AdornerPlacement
    {
        /// <summary>
        /// Place the adorner on the inside of the element.
        /// </summary>
        Inside,
        /// <summary>
        /// Place the adorner on the outside of the element.
        /// </summary>
        Outside,
        /// <summary>
        /// Place the adorner under the mouse.
        /// </summary>
        Mouse
    }
}
