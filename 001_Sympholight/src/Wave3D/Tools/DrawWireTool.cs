using Sympholight.Interfaces.Wave3D.Tools;
using WaveEngine.Framework;
using WaveEngine.Framework.Graphics;

namespace Sympholight.Wave3D.Tools
{
    /// <summary>
    /// The scene tool that draws a wire between two fixtures.
    /// Written here from the scene tool manager, with the members it uses: it holds the entity
    /// handed to it and its gizmo's transform; dragging in the 3D view is the renderer's and in no
    /// file of this tree, so it has no selection context of its own.
    /// </summary>
    public class DrawWireTool : Component, ITool
    {
        private readonly Transform3D transform = new Transform3D();
        private EntitySelectionEventArgs entitySelectionEventArgs;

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
