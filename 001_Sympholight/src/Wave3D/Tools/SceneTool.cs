using Sympholight.Interfaces.Wave3D.Tools;
using WaveEngine.Framework;
using WaveEngine.Framework.Graphics;

namespace Sympholight.Wave3D.Tools
{
    /// <summary>
    /// What the scene tools written here share, with the members the scene tool manager uses: a tool
    /// holds the entity handed to it and its gizmo's transform; dragging in the 3D view is the
    /// renderer's and in no file of this tree, so a tool has no selection context of its own.
    /// </summary>
    public abstract class SceneTool : Component, ITool
    {
        private readonly Transform3D transform = new Transform3D();
        private EntitySelectionEventArgs entitySelectionEventArgs;

        public Entity ToolEntity { get; protected set; }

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

        /// <summary>The tool's entity, named after the tool, with the tool's transform and the tool.</summary>
        protected Entity CreateToolEntity(string name)
        {
            ToolEntity = new Entity(name + MyScene.GetID()).AddComponent(transform).AddComponent(this);
            return ToolEntity;
        }
    }
}
