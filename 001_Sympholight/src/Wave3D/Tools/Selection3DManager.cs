using System.Collections.Generic;
using System.Linq;
using Sympholight.Interfaces.Wave3D.Config;
using Sympholight.Interfaces.Wave3D.Tools;
using WaveEngine.Framework;

namespace Sympholight.Wave3D.Tools
{
    /// <summary>
    /// The 3D view's selection manager, as the scene tools use it: its selected entities are the
    /// scene's entities of the layout elements in the selection manager's 3D selection. Written here
    /// from its interface; the picking behaviour that raises its mouse events
    /// (Selection3DManagerPickingBehavior) is another version's, so they are raised by nothing.
    /// </summary>
    public class Selection3DManager : ISelection3DManager
    {
        private readonly IWaveCanvasConfiguration configuration;
        private readonly List<Entity> toolAxes = new List<Entity>();

        public Selection3DManager(IWaveCanvasConfiguration configuration)
        {
            this.configuration = configuration;
        }

        public event EntitySelectionEventHandler Selected;

        public event EntitySelectionEventHandler MouseEnter;

        public event EntitySelectionEventHandler MouseLeave;

        public event EntitySelectionEventHandler DragStart;

        public event EntitySelectionEventHandler Draging;

        public event EntitySelectionEventHandler DragFinish;

        public event EntitySelectionEventHandler DragCancel;

        public event AreaSelectionEventHandler AreaSelectionStart;

        public event AreaSelectionEventHandler AreaSelectionChanged;

        public event AreaSelectionEventHandler AreaSelectionFinish;

        public event AreaSelectionEventHandler AreaSelectionCancel;

        public bool ForceDrag => Context?.ForceDrag ?? false;

        public bool SelectionAllowed => Context?.SelectionAllowed ?? false;

        public ControlGizmo ControlGizmo { get; set; }

        public ISelection3DContext Context { get; set; }

        public EntitySelectionEventArgs LastEntitySelectionEventArgs { get; set; }

        /// <summary>No entity stands for a selection of several elements in this tree.</summary>
        public Entity FixtureSelectionEntity => null;

        public Entity[] SelectedEntities
        {
            get
            {
                var entities = configuration.Core.Scene?.EntitiesLookupDictionary;
                var selection = configuration.Editors.SelectionManager?.Control3DSelection;
                if (entities == null || selection == null)
                {
                    return new Entity[0];
                }

                return selection.Where(s => s.Item2 != null && entities.ContainsKey(s.Item2.Id)).Select(s => entities[s.Item2.Id]).ToArray();
            }
        }

        public int SelectedCount => SelectedEntities.Length;

        public PickingBehaviorState State => PickingBehaviorState.Idle;

        public void AddToolAxis(Entity toolAxis)
        {
            toolAxes.Add(toolAxis);
        }

        public void RemoveToolAxis(Entity toolAxis)
        {
            toolAxes.Remove(toolAxis);
        }

        public void AddToolAxes(IEnumerable<Entity> toolAxes)
        {
            this.toolAxes.AddRange(toolAxes);
        }

        public void RemoveToolAxes(IEnumerable<Entity> toolAxes)
        {
            foreach (var toolAxis in toolAxes.ToList())
            {
                this.toolAxes.Remove(toolAxis);
            }
        }

        public void Dispose()
        {
        }
    }
}
