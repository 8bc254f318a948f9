using Sympholight.Interfaces.Wave3D.Tools;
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
    /// Written here from the scene tool manager, with the members it uses: it holds the entity
    /// handed to it and its gizmo's transform; dragging in the 3D view is the renderer's and in no
    /// file of this tree, so it has no selection context of its own.
    /// </summary>
    public class ResizeTool : Component, ITool
    {
        private readonly Transform3D transform = new Transform3D();
        private EntitySelectionEventArgs entitySelectionEventArgs;
        private readonly ResizeHandleProvider resizeHandleProvider = new ResizeHandleProvider();

        public ResizeTool(Layout layout, IWaveCanvasConfiguration configuration, MoveTool moveTool, RotateTool rotateTool)
        {
        }

        public ResizeHandleProvider ResizeHandleProvider => resizeHandleProvider;

        /// <summary>The tool's entity, with the tool's transform and the tool.</summary>
        public Entity CreateToolEntity()
        {
            ToolEntity = new Entity(nameof(ResizeTool) + MyScene.GetID()).AddComponent(transform).AddComponent(this);
            return ToolEntity;
        }

        /// <summary>Places the tool of a group of elements at the group's centre.</summary>
        public void UpdateCombineToolPosition(IList<int> affectedItems, Vector3 position)
        {
            transform.Position = position;
        }

        /// <summary>Places the tool of one element at its centre, sized and turned with it.</summary>
        public void UpdateToolScale(Vector3 position, Vector3 scale, Quaternion orientation)
        {
            transform.Position = position;
            transform.Scale = scale;
            transform.Orientation = orientation;
        }

        /// <summary>Rebuilds the handles around the element; the handles are the renderer's.</summary>
        public void UpdateHandles()
        {
        }

        /// <summary>Places the handles around the element; the handles are the renderer's.</summary>
        public void UpdatePositionAtHandles(Vector3 position, Vector3 scale, Quaternion orientation)
        {
        }

        public Entity ToolEntity { get; private set; }

        public bool FixedToolSize => false;

        public Entity SelectedEntity => entitySelectionEventArgs?.Entity;

        public Transform3D Transform => transform;

        public EntitySelectionEventArgs EntitySelectionEventArgs => entitySelectionEventArgs;

        public ISelection3DContext Context => null;

        public void SelectEntity(EntitySelectionEventArgs newArgs)
        {
            entitySelectionEventArgs = newArgs;
        }

        public void HighlightEntity(EntitySelectionEventArgs args)
        {
        }
    }
}
