namespace Sympholight.Wave3D.Controls
{
    /// <summary>
    /// The control layout the 3D view's tools read their bindings from.
    /// </summary>
    public class ControlLayoutLibrary
    {
        public static ControlLayout SelectedLayout { get; set; } = new ControlLayout();
    }
}
