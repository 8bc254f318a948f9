using WaveEngine.Framework.Graphics;

namespace Sympholight.Wave3D.Camera
{
    /// <summary>
    /// Plain stand-in for the camera of the 3D layout view: the 3D engine is not part of this tree
    /// and the authoring tool is compiled only. It holds a WaveEngine camera that nothing renders.
    /// </summary>
    public class SympholightCamera
    {
        public SympholightCamera()
        {
            CameraScene = Camera3D;
            Instance = this;
        }

        /// <summary>The camera made last, the one the scene tools follow.</summary>
        public static SympholightCamera Instance { get; private set; }

        public CameraControlBehavior ControlBehavior { get; } = new CameraControlBehavior();

        /// <summary>
        /// The camera of the scene built last, which the picking and selection geometry use.
        /// </summary>
        public static Camera3D CameraScene { get; private set; }

        public Camera3D Camera3D { get; } = new Camera3D();
    }
}
