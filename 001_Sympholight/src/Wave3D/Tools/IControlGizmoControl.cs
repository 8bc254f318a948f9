namespace Sympholight.Wave3D.Tools
{
    /// <summary>
    /// This interface provide base set of controls for the divices of the the <see cref="Sympholight.Wave3D.Tools.ControlGizmo"/>.
    /// </summary>
    public interface IControlGizmoControl
    {
        /// <summary>
        /// Gets the direction.
        /// </summary>
        /// <value>
        /// The direction.
        /// </value>
        Direction Direction { get; }

        /// <summary>
        /// Use the highlight color.
        /// </summary>
        /// <param name="use">
        /// Flag to setting the selected direction. <see langword="true"/> The highlight color is used. <see langword="false"/> The regular color is used for the control.
        /// </param>
        void UseHighlightColor(bool use);
    }
}
