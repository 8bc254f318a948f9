using System;

namespace Sympholight.Wave3D.Camera
{
    /// <summary>
    /// Plain stand-in for the camera's mouse and key control of the 3D layout view: the 3D engine is
    /// not part of this tree, so the camera never moves and Moved is never raised.
    /// </summary>
    public class CameraControlBehavior
    {
        public event EventHandler Moved { add { } remove { } }
    }
}
