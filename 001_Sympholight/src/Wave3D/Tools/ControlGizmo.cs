namespace Sympholight.Wave3D.Tools
{
    /// <summary>
    /// Plain stand-in for the control gizmo of the 3D layout view (the on-screen axes that move,
    /// rotate and resize the selection): the 3D engine is not part of this tree and the authoring
    /// tool is compiled only. It never holds the mouse.
    /// </summary>
    public class ControlGizmo
    {
        public bool HasMouse { get; private set; }
    }
}
