/*
 * Switches the layout editor to a given layout as an undoable command. The constructor saves a
 * snapshot of the target layout and the current show-tree selection. ExecuteCore may first reset
 * the selection manager when the 3D selection is large enough, then snapshots the editor's current
 * layout before switching. UnExecuteCore uses that snapshot's ID to switch back and restore the
 * saved selection. Layouts are found again by ID through the model, so execute and undo do nothing
 * when the layout has been removed in between.
 */
using System.Collections.Generic;
using System.Linq;
using Torverex.Devices.Arrangement;
using SympholightCore.Arrangement;
using SympholightCore.ShowManagement.Persistence.LayoutModel;
using Sympholight.Common;
using Sympholight.Editor;

namespace Sympholight.Commands.Layouts
{
    public class LayoutSelectionCommand : AbstractCommand
    {
        private readonly LayoutEditor _layoutEditor;
        /// <summary>
        /// Snapshot of the target layout; only its ID is used, to look the live layout up again.
        /// </summary>
        private readonly PersistentLayout _srcPersistLayout;
        private readonly ISelectionManager _selectionManager;
        private readonly LayoutModel _layoutModel;
        private readonly object[] _lastAllSelection;
        /// <summary>
        /// Snapshot of the layout shown before execution. It is null until an execution switches
        /// layouts and again after an undo switches back, which is what CoreCanUnExecute checks.
        /// </summary>
        private PersistentLayout _lastPersistLayout;

        public LayoutSelectionCommand(LayoutEditor layoutEditor, ISelectionManager selectionManager, Layout layout,
           CommandManager.FocusDelegate focus)
            : base(focus)
        {
            _layoutModel = layout.Model;
            _layoutEditor = layoutEditor;
            _srcPersistLayout = PersistentLayoutModelWriter.SavePersistentLayout(layout);
            _selectionManager = selectionManager;
            List<object> allSelection = new List<object>(_selectionManager.ShowTreeSelection.Count +
                                                         _selectionManager.ControllerTreeSelection.Count);
            allSelection.AddRange(_selectionManager.ShowTreeSelection);
            allSelection.AddRange(_selectionManager.ControllerTreeSelection);
            // The selection restored on undo comes from the show tree alone, copied here at
            // construction time.
            _lastAllSelection = _selectionManager.ShowTreeSelection.ToArray();
        }

        protected override void ExecuteCore()
        {
            if (_selectionManager.Control3DSelection.Count > A.OF.IQ(94583))
            {
                _selectionManager.UpdateSelectionThreadSafe(null, A.OF.IQ(94587) != 0);
            }

            Layout layout = _layoutModel.GetLayout(_srcPersistLayout.ID);
            if (layout == null)
            {
                return;
            }
            // Taken before the switch, so it records the layout being left, not the one being
            // shown.
            _lastPersistLayout = PersistentLayoutModelWriter.SavePersistentLayout(_layoutEditor.CurrentLayout);
            _layoutEditor.CurrentLayout = layout;
        }

        protected override void UnExecuteCore()
        {
            // If execution stayed on the same layout, there is nothing to switch back to. The
            // snapshot is kept and undo stays available.
            if (_srcPersistLayout.ID == _lastPersistLayout.ID)
            {
                return;
            }
            Layout layout = _layoutModel.GetLayout(_lastPersistLayout.ID);
            if (layout == null)
            {
                return;
            }
            _layoutEditor.CurrentLayout = layout;
            _selectionManager.UpdateSelectionThreadSafe(_lastAllSelection, A.OF.IQ(94591) != 0);
            _lastPersistLayout = null;
        }

        protected override bool CoreCanExecute()
        {
            // Execution is allowed whenever the constructor produced a snapshot of the target
            // layout.
            return _srcPersistLayout != null;
        }

        protected override bool CoreCanUnExecute()
        {
            return _lastPersistLayout != null;
        }
    }
}
