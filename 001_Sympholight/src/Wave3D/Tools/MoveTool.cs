using Sympholight.Interfaces.Wave3D.Tools;
using WaveEngine.Framework;
using WaveEngine.Framework.Graphics;
using Sympholight.Interfaces.Wave3D.Config;
using Sympholight.Wave3D.Camera;

namespace Sympholight.Wave3D.Tools
{
    /// <summary>
    /// The scene tool that moves the selection along its axes.
    /// Written here from the scene tool manager, with the members it uses: it holds the entity
    /// handed to it and its gizmo's transform; dragging in the 3D view is the renderer's and in no
    /// file of this tree, so it has no selection context of its own.
    /// </summary>
    public class MoveTool : Component, ITool
    {
        private readonly Transform3D transform = new Transform3D();
        private EntitySelectionEventArgs entitySelectionEventArgs;

        public MoveTool(Axes axes, CameraControlBehavior controlBehavior, IWaveCanvasConfiguration configuration, ControlGizmo controlGizmo)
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

        public Camera3D Camera3D { get; set; }

        public Grid Grid { get; set; }

        /// <summary>The tool's gizmo entity, with the tool's transform and the tool.</summary>
        public Entity CreateEntity()
        {
            ToolEntity = new Entity(nameof(MoveTool) + MyScene.GetID()).AddComponent(transform).AddComponent(this);
            return ToolEntity;
        }
    }
}
