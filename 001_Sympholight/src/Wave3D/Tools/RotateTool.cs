using WaveEngine.Framework;
using WaveEngine.Framework.Graphics;
using Sympholight.Interfaces.Wave3D.Config;
using Sympholight.Wave3D.Camera;
using Torverex.Devices.Arrangement;

namespace Sympholight.Wave3D.Tools
{
    /// <summary>
    /// The scene tool that rotates the selection about its axes.
    /// </summary>
    public class RotateTool : SceneTool
    {
        public RotateTool(Layout layout, Axes axes, CameraControlBehavior controlBehavior, IWaveCanvasConfiguration configuration, ControlGizmo controlGizmo)
        {
        }

        public Camera3D Camera3D { get; set; }

        public Grid Grid { get; set; }

        /// <summary>The tool's gizmo entity, with the tool's transform and the tool.</summary>
        public Entity CreateEntity()
        {
            return CreateToolEntity(nameof(RotateTool));
        }
    }
}
