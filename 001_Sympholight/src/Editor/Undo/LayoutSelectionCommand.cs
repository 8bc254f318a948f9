/*
 * An undoable switch of the patch editor's current layout. The constructor snapshots the target
 * layout and the current show-tree selection. Execute clears any 3D selection, saves the layout
 * that was current and then switches to the target. Undo looks the saved layout up again by ID,
 * restores it and reapplies the captured show-tree selection.
 */
using System.Linq;
using SympholightCore.Arrangement;
using SympholightCore.ShowManagement.Persistence.LayoutModel;
using Sympholight.Undo;

namespace Sympholight.Editor.Undo
{
    public class LayoutSelectionCommand : AbstractCommand
    {
        private readonly PatchEditor _patchEditor;
        private readonly LayoutModel _model;
        private readonly SelectionManager _selectionManager;
        /// <summary>
        /// Copied with ToArray so later selection changes do not alter what undo restores.
        /// </summary>
        private readonly object[] _showTreeSelection;

        private PersistentLayout _newPersistentLayout, _oldPersistentLayout;

        public LayoutSelectionCommand(PatchEditor patchEditor, SelectionManager selectionManager, Layout layout, CommandManager.FocusDelegate focus) : base(focus)
        {
            _model = layout.Model;
            _patchEditor = patchEditor;
            _newPersistentLayout = _model.SavePersistentLayout(layout);
            _selectionManager = selectionManager;
            _showTreeSelection = _selectionManager.ShowTreeSelection.ToArray<object>();
        }

        protected override void ExecuteCore()
        {
            // The 3D selection is cleared before switching, so it does not carry over into the
            // other layout.
            if (_selectionManager.Control3DSelection.Count > 0)
            {
                _selectionManager.UpdateSelectionThreadSafe(null, false);
            }
            // Layouts are resolved by ID at execute time. If the target was removed, nothing
            // happens and the old snapshot is not refreshed.
            var layout = _model.GetLayout(_newPersistentLayout.ID);
            if (layout == null) return;

            _oldPersistentLayout = _model.SavePersistentLayout(_patchEditor.CurrentLayout);
            _patchEditor.CurrentLayout = layout;

        }

        protected override void UnExecuteCore()
        {
            // If the command switched to the layout already shown, undo returns early and does not
            // clear the snapshot.
            if (_newPersistentLayout.ID == _oldPersistentLayout.ID) return;

            var layout = _model.GetLayout(_oldPersistentLayout.ID);
            if (layout == null) return;

            _patchEditor.CurrentLayout = layout;
            _selectionManager.UpdateSelectionThreadSafe(_showTreeSelection, true);
            // Clearing the snapshot makes CoreCanUnExecute false until the command is executed
            // again.
            _oldPersistentLayout = null;
        }

        protected override bool CoreCanExecute()
        {
            return _newPersistentLayout != null;
        }
        protected override bool CoreCanUnExecute()
        {
            return _oldPersistentLayout != null;
        }
    }
}
