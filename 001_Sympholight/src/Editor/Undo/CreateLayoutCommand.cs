/*
 * Adds a new layout as an undoable command and makes it the patch editor's current layout. The
 * first execute creates the layout with an auto-numbered name and grid cell sizes from the
 * settings. Undo saves the layout to a persistent snapshot before deleting it, and redo rebuilds
 * the layout from that snapshot, so its contents and name survive.
 */
using System;
using Sympholight.Undo;
using SympholightCore.Arrangement;
using LayoutModelPackage = SympholightCore.ShowManagement.Persistence.LayoutModel;

namespace Sympholight.Editor.Undo
{
    public class CreateLayoutCommand : AbstractCommand
    {
        private static string _previousName;
        private readonly PatchEditor _patchEditor;
        private readonly LayoutManager _layoutManager;
        private readonly LayoutModel _layoutModel;
        private readonly int _dimensions;
        private Guid _layoutId;
        /// <summary>
        /// Null until the first undo. Once set, execute restores from it instead of creating a
        /// fresh layout.
        /// </summary>
        private LayoutModelPackage.PersistentLayout _persistentLayout;

        public CreateLayoutCommand(PatchEditor patchEditor, LayoutManager layoutManager, LayoutModel layoutModel, int dimensions, CommandManager.FocusDelegate focus)
            : base(focus)
        {
            _patchEditor = patchEditor;
            _layoutManager = layoutManager;
            _layoutModel = layoutModel;
            _dimensions = dimensions;
        }

        /// <summary>
        /// The counter is static, so all instances share the name sequence, and a redo does not use
        /// up a number.
        /// </summary>
        private static int _layoutCounter = 0;
        protected override void ExecuteCore()
        {
            if (_persistentLayout == null)
            {
                var name = GetName();
                Layout layout = _layoutManager.CreateLayout(name, _dimensions, Properties.Settings.Default.GridCellSizeX, Properties.Settings.Default.GridCellSizeY);
                _layoutId = layout.ID;
            }
            else
            {
                Layout layout;
                _layoutModel.AddFromPersistentLayout(_persistentLayout, out layout);
                _layoutId = layout.ID;
            }
            // The layout is looked up again by id so the editor gets the instance that the model
            // holds.
            _patchEditor.CurrentLayout = _layoutModel.GetLayout(_layoutId);
        }

        protected override void UnExecuteCore()
        {
            var layout = _layoutModel.GetLayout(_layoutId);
            _persistentLayout = _layoutModel.SavePersistentLayout(layout);
            layout.DeleteLayout();
            _layoutId = Guid.Empty;
        }

        /// <summary>
        /// Sets the last number used. After SetLayoutCounter(), the next name is "New Layout 2".
        /// </summary>
        public static void SetLayoutCounter(int newCount = 1) { _layoutCounter = newCount; }
        private static string GetName()
        {
            _layoutCounter++;
            return string.Format("{0} {1}", "New Layout", _layoutCounter);
        }
    }
}
