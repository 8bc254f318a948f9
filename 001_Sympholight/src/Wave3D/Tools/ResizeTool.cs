using WaveEngine.Framework;
using WaveEngine.Framework.Graphics;
using System.Collections.Generic;
using Sympholight.Interfaces.Wave3D.Config;
using Torverex.Devices.Arrangement;
using WaveEngine.Common.Math;

namespace Sympholight.Wave3D.Tools
{
    /// <summary>
    /// The scene tool that resizes the selection by its handles, together with the move and rotate tools.
    /// </summary>
    public class ResizeTool : SceneTool
    {
        private readonly ResizeHandleProvider resizeHandleProvider = new ResizeHandleProvider();

        public ResizeTool(Layout layout, IWaveCanvasConfiguration configuration, MoveTool moveTool, RotateTool rotateTool)
        {
        }

        public ResizeHandleProvider ResizeHandleProvider => resizeHandleProvider;

        /// <summary>The tool's entity, with the tool's transform and the tool.</summary>
        public Entity CreateToolEntity()
        {
            return CreateToolEntity(nameof(ResizeTool));
        }

        /// <summary>Places the tool of a group of elements at the group's centre.</summary>
        public void UpdateCombineToolPosition(IList<int> affectedItems, Vector3 position)
        {
            Transform.Position = position;
        }

        /// <summary>Places the tool of one element at its centre, sized and turned with it.</summary>
        public void UpdateToolScale(Vector3 position, Vector3 scale, Quaternion orientation)
        {
            Transform.Position = position;
            Transform.Scale = scale;
            Transform.Orientation = orientation;
        }

        /// <summary>Rebuilds the handles around the element; the handles are the renderer's.</summary>
        public void UpdateHandles()
        {
        }

        /// <summary>Places the handles around the element; the handles are the renderer's.</summary>
        public void UpdatePositionAtHandles(Vector3 position, Vector3 scale, Quaternion orientation)
        {
        }
    }
}
