/*
 * Selects layout elements in the 3D view as an undoable step. Each constructor turns its input
 * (elements, indices into the layout's elements, or element IDs) into an ID array and snapshots
 * the IDs of the current 3D selection. Execute and undo fetch the layout from the model by ID,
 * resolve the stored IDs with FindElements and pass the result to UpdateSelectionThreadSafe;
 * execute either adds to or replaces the selection, undo always replaces it. Consecutive commands
 * on the same layout merge, so a series of selections undoes in one step.
 */
using System;
using System.Collections.Generic;
using Torverex.Devices.Arrangement;
using Sympholight.Commands;

namespace Sympholight.Commands
{
    internal sealed class SelectDevicesCommand : AbstractCommand
    {
        #region Fields
        /// <summary>
        /// Not readonly because TryToMerge replaces it with the following command's IDs.
        /// </summary>
        private Guid[] elements;
        private readonly ISelectionManager selectionManager;
        private readonly Guid layoutGuid;
        /// <summary>
        /// Captured at construction, before this command runs; undo restores it.
        /// </summary>
        private readonly Guid[] oldSelection;
        private readonly bool shouldAddToSelection;
        private readonly LayoutModel model;
        #endregion


        #region Constructors
        public SelectDevicesCommand(IList<LayoutElement> elements, Layout layout, ISelectionManager selectionManager, CommandManager.FocusDelegate focus, bool addToSelection = false)
            : base(focus)
        {
            model = layout.Model;
            this.selectionManager = selectionManager;
            this.shouldAddToSelection = addToSelection;
            this.layoutGuid = layout.ID;

            List<Guid> ids = new List<Guid>(elements.Count);
            
            for (int i = 0; i < elements.Count; i++)
            {
                var element = elements[i];
                ids.Add(element.Id);
            }
            this.elements = ids.ToArray();

            ids.Clear();

            for (int i = 0; i < selectionManager.Control3DSelection.Count; i++)
            {
                var tuple = selectionManager.Control3DSelection[i];
                ids.Add(tuple.Item2.Id);
            }
            this.oldSelection = ids.ToArray();
        }

        public SelectDevicesCommand(int[] indices, Layout layout, ISelectionManager selectionManager, CommandManager.FocusDelegate focus, bool addToSelection = false)
            : base(focus)
        {
            model = layout.Model;
            
            this.selectionManager = selectionManager;
            this.shouldAddToSelection = addToSelection;
            this.layoutGuid = layout.ID;

            List<Guid> ids = new List<Guid>(indices.Length);
            for (int i = 0; i < indices.Length; i++)
            {
                // Indices are turned into IDs immediately, against the layout's elements as they
                // are now.
                ids.Add(layout.Elements[indices[i]].Id);
            }
            this.elements = ids.ToArray();

            ids.Clear();

            for (int i = 0; i < selectionManager.Control3DSelection.Count; i++)
            {
                var tuple = selectionManager.Control3DSelection[i];
                ids.Add(tuple.Item2.Id);
            }
            this.oldSelection = ids.ToArray();
        }

        public SelectDevicesCommand(Guid[] ids, Layout layout, ISelectionManager selectionManager, CommandManager.FocusDelegate focus, bool addToSelection = false)
            : base(focus)
        {
            model = layout.Model;
            
            this.selectionManager = selectionManager;
            this.shouldAddToSelection = addToSelection;
            this.layoutGuid = layout.ID;
            // The caller's array is stored as is, not copied.
            this.elements = ids;

            List<Guid> elements = new List<Guid>();

            for (int i = 0; i < selectionManager.Control3DSelection.Count; i++)
            {
                var tuple = selectionManager.Control3DSelection[i];
                elements.Add(tuple.Item2.Id);
            }
            this.oldSelection = elements.ToArray();
        }
        #endregion


        #region ICommand Implementation
        public override bool TryToMerge(ICommand followingCommand)
        {
            var command = followingCommand as SelectDevicesCommand;
            // Any following SelectDevicesCommand on the same layout merges; the element lists
            // themselves are not compared.
            if (command == null || (layoutGuid != command.layoutGuid))
            {
                return false;
            }

            // The merged command keeps its own oldSelection and shouldAddToSelection and takes
            // only the later element IDs; e.g. selecting A then B gives one command that selects
            // B, and undo restores the selection from before A.
            this.elements = command.elements;

            return true;
        }
        #endregion


        #region AbstractCommand Members
        protected override void ExecuteCore()
        {
            Layout layout = model.GetLayout(layoutGuid);

            if (layout == null)
            {
                return;
            }

            // IDs not found in the layout are left out, so the new selection can be shorter than
            // the stored ID list.
            IList<LayoutElement> elements = layout.FindElements(this.elements);
            
            object[] newSelection = new object[elements.Count];

            for (int i = 0; i < newSelection.Length; i++)
            {
                newSelection[i] = elements[i];
            }
            
            // shouldAddToSelection chooses between adding to and replacing the current selection.
            this.selectionManager.UpdateSelectionThreadSafe(newSelection, this.shouldAddToSelection);
        }

        protected override void UnExecuteCore()
        {
            Layout layout = model.GetLayout(layoutGuid);

            if (layout == null)
            {
                return;
            }

            IList<LayoutElement> oldElements = layout.FindElements(this.oldSelection);
            
            object[] oldSelection = new object[oldElements.Count];

            for (int i = 0; i < oldSelection.Length; i++)
            {
                oldSelection[i] = oldElements[i];
            }

            // false replaces the current selection with the restored one, even when execute had
            // added to it.
            this.selectionManager.UpdateSelectionThreadSafe(oldSelection, false);
        }
        #endregion
    }
}
