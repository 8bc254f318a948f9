/*
 * Deletes a layout as an undoable command and puts it back at its old position on undo. Execute
 * finds the layout by ID, records its index and whether it was the editor's current layout, and
 * saves a persistent snapshot before deleting it. Undo re-adds the snapshot at that index and
 * reselects the layout if needed.
 */
using Sympholight.Undo;
using SympholightCore.ShowManagement.Persistence.LayoutModel;
using SympholightCore.Arrangement;
using SympholightCore.Topology;
using System;

namespace Sympholight.Editor.Undo
{
    /// <summary>
    /// Describes a command that, when executed, removes the given layout and allows undo or redo the command
    /// </summary>
    /// <seealso cref="Sympholight.Undo.AbstractCommand" />
    public sealed class RemoveLayoutCommand : AbstractCommand
    {
        private readonly PatchEditor editor;
        private bool shouldSetCurrentLayout;
        private PersistentLayout savedLayout;
        private int index;
        private readonly LayoutModel layoutModel;
        private readonly Guid layoutID;

        public RemoveLayoutCommand(PatchEditor editor, Layout layout, CommandManager.FocusDelegate focus):base(focus)
        {
            this.editor = editor;
            this.layoutModel = layout.Model;
            this.layoutID = layout.ID;
        }
        #region Undo Methods
        protected override void ExecuteCore()
        {
            var toDeleteLayout = layoutModel.GetLayout(layoutID);

            // The index lets undo reinsert the layout at the same position in the model's list.
            index = layoutModel.Layouts.IndexOf(toDeleteLayout);
            //Save LayoutInfos
            shouldSetCurrentLayout = editor.CurrentLayout == toDeleteLayout;
            // The snapshot must be taken before DeleteLayout, while the layout still exists.
            savedLayout = layoutModel.SavePersistentLayout(toDeleteLayout);

            //Remove the Layout
            toDeleteLayout.DeleteLayout();

        }

        protected override void UnExecuteCore()
        {
            Layout loadedLayout;

            // AddFromPersistentLayout returns the rebuilt layout object, which is then used for
            // reselection.
            layoutModel.AddFromPersistentLayout(savedLayout, out loadedLayout, index);
            if (shouldSetCurrentLayout)
            {
                editor.CurrentLayout = loadedLayout;
            }
        }

        #endregion Undo Methods


        /// <summary>
        /// Undo is allowed only once a snapshot exists.
        /// </summary>
        protected override bool CoreCanUnExecute()
        {
            return savedLayout != null;
        }
    }
}
