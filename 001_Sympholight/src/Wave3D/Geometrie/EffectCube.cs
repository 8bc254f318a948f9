using Torverex.Devices.Arrangement;
using Torverex.Scripting.Compatibility;
using Sympholight.Interfaces.Wave3D.Config;
using Sympholight.Wave3D.Tools;
using WaveEngine.Common.Math;
using WaveEngine.Framework;
using WaveEngine.Framework.Graphics;

namespace Sympholight.Wave3D.Geometrie
{
    /// <summary>
    /// The base of the scene's effect frames (a layout group's, a sequence item's): a component of
    /// its own tool entity, which the scene tool manager hands to the selected tool. Written here
    /// from its subclasses; the frame's handles are the renderer's and in no file of this tree.
    /// </summary>
    public abstract class EffectCube : Component
    {
        protected readonly IWaveCanvasConfiguration _configuration;
        protected readonly SceneToolManager _sceneToolManager;
        protected readonly Layout _layout;

        protected EffectCube(string name, IWaveCanvasConfiguration configuration, SceneToolManager sceneToolManager, Layout layout)
            : base(name)
        {
            _configuration = configuration;
            _sceneToolManager = sceneToolManager;
            _layout = layout;
        }

        public Entity ToolEntity { get; protected set; }

        protected Transform3D Transform3D => ToolEntity.FindComponent<Transform3D>(false);

        public abstract Entity CreateEntity();

        protected abstract void UpdateIsVisible();

        protected abstract void UpdateTransform();

        /// <summary>
        /// Recomputes the frame's handle positions after its transform changed; the handles are the
        /// renderer's, so there is nothing to compute here.
        /// </summary>
        protected void CalculateVectors()
        {
        }

        /// <summary>A layout point (millimetres) in scene units: divided by the scale, at the given depth.</summary>
        protected static Vector3 Vector2DToVector3(Vector2D vector, float z, float scale)
        {
            return new Vector3((float)vector.X / scale, (float)vector.Y / scale, z);
        }

        /// <summary>A layout point (millimetres) in scene units: divided by the scale.</summary>
        protected static Vector3 Vector3DToVector3(Vector3D vector, float scale)
        {
            return new Vector3((float)vector.X / scale, (float)vector.Y / scale, (float)vector.Z / scale);
        }
    }
}
