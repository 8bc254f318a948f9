namespace Sympholight.Wave3D.Controls
{
    /// <summary>
    /// Plain stand-in for the overlay controls of the 3D layout view: the 3D engine is not part of
    /// this tree and the authoring tool is compiled only.
    /// </summary>
    public class ControlLayout : System.Windows.Controls.UserControl
    {
    }
}
