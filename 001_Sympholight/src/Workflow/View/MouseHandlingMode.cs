namespace Sympholight.Workflow.View
{
    /// <summary>
    /// Not a Flags enum, so exactly one mode holds at a time; None is zero and the default.
    /// </summary>
    public enum MouseHandlingMode
    {
        /// <summary>
        /// Mouse is not in use
        /// </summary>
        None,
        /// <summary>
        /// Mouse panning by grabbing the content
        /// Uses the <see cref="TranslateTransform"/> transform.
        /// </summary>
        Panning,
        /// <summary>
        /// Panning by dragging a region
        /// Zoom to the region on mouse-up event
        /// Uses the <see cref="TranslateTransform"/> transform.
        /// </summary>
        DragPanning,
        /// <summary>
        /// Zooming is in process.
        /// Uses the <see cref="ScaleTransform"/> transform.
        /// </summary>
        Zooming,
        /// <summary>
        /// A zoom region is being dragged on the canvas
        /// </summary>
        DragZooming
    }
}
