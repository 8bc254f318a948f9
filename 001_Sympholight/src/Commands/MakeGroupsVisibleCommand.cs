/*
 * Changes the 3D selection in a layout to a set of existing groups plus newly created groups, and
 * restores the previous selection on undo. The constructor stores only IDs: the new groups', the
 * old groups' and those of the current 3D selection. Each run fetches the layout from the model by
 * ID and resolves the IDs to current objects, dropping any that are not found.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Torverex.Devices.Arrangement;

namespace Sympholight.Commands
{
    internal sealed class MakeGroupsVisibleCommand : AbstractCommand
    {
        #region Fields

        private readonly List<Guid> groups;
        private readonly ISelectionManager selectionManager;
        private readonly Guid layoutGuid;
        private readonly List<Guid> oldSelection;
        private readonly LayoutModel model;
        private readonly List<Guid> newGroups;

        #endregion


        #region Constructors

        public MakeGroupsVisibleCommand(ICollection<LayoutGroup> newGroups, ICollection<Guid> oldGroups, Layout layout, ISelectionManager selectionManager, CommandManager.FocusDelegate focus)
            : base(focus)
        {
            this.newGroups = new List<Guid>(newGroups.Select(group => group.ID));
            this.model = layout.Model;
            this.selectionManager = selectionManager; 
            this.layoutGuid = layout.ID;
            // IDs of groups that already existed; execute finds them among the layout's elements
            // by index.
            this.groups = new List<Guid>(oldGroups);

            // Snapshot taken at construction from the second item of each selection tuple; undo
            // returns to this state, not to the selection just before execute.
            this.oldSelection = new List<Guid>(selectionManager.Control3DSelection.Count);
				
            for (int i = 0; i < selectionManager.Control3DSelection.Count; i++)
            {
                var tuple = selectionManager.Control3DSelection[i];
                this.oldSelection.Add(tuple.Item2.Id);
            }
        }

        #endregion


        #region Methods

        protected override void ExecuteCore()
        {
            Layout layout = model.GetLayout(layoutGuid);

            if (layout == null)
            {
                return;
            }

            // Old groups are resolved through FindIndices and Elements, new groups through the
            // layout's Groups list, so IDs missing from either are left out of the selection.
            IList<int> indices = layout.FindIndices(groups);

            List<object> selection = new List<object>(indices.Count + newGroups.Count);

            for (int i = 0; i < indices.Count; i++)
            {
                selection.Add(layout.Elements[indices[i]]);
            }

            foreach (var newGroup in newGroups)
            {
                var id = newGroup;

                var obj = layout?.Groups.FirstOrDefault(g => g.ID == id);

                if (obj != null)
                {
                    selection.Add(obj);
                }
            }
            // Execute passes true as the second argument, the same flag SelectDevicesCommand uses
            // for adding to rather than replacing the selection.
            selectionManager.UpdateSelectionThreadSafe(selection, true);
        }


        protected override void UnExecuteCore()
        {
            Layout layout = model.GetLayout(layoutGuid);

            if (layout == null)
            {
                return;
            }

            IList<int> indices = layout.FindIndices(oldSelection);

            List<object> selection = new List<object>(indices.Count);

            for (int i = 0; i < indices.Count; i++)
            {
                selection.Add(layout.Elements[indices[i]]);
            }

            // Undo passes false, so the old selection replaces whatever is selected.
            selectionManager.UpdateSelectionThreadSafe(selection.ToArray(), false);
        }
        #endregion
    }
}
