/*
 * Creates a new layout in the layout model, makes it the editor's current layout, and undoes that
 * by removing it again. The first execution builds the layout from the grid cell sizes in the
 * application settings. Undo first saves the layout into a PersistentLayout and then removes it. A
 * later redo re-adds that saved copy through the reader, so the layout comes back as it was when
 * undone rather than empty.
 */
using System;
using Torverex.Devices.Arrangement;
using SympholightCore.Arrangement;
using SympholightCore.ShowManagement.Persistence.LayoutModel;
using Sympholight.Common;
using Sympholight.Editor;

namespace Sympholight.Commands.Layouts
{
    public class CreateLayoutCommand : AbstractCommand
    {
        private readonly LayoutEditor _layoutEditor;
        private readonly PersistentLayoutModelReader _persistentLayoutModelReader;
        private readonly LayoutModel _layoutModel;
        private readonly int _dimensions;
        /// <summary>
        /// ID of the layout this command made; Guid.Empty before the first run and after undo. The
        /// first run passes the current value into CreateLayout and keeps the ID of the returned
        /// layout.
        /// </summary>
        private Guid _createdLayoutId;
        /// <summary>
        /// Null until the first undo; once set, ExecuteCore takes the restore branch instead of
        /// creating a new layout.
        /// </summary>
        private PersistentLayout _createdPersistLayout;

        public CreateLayoutCommand(LayoutEditor layoutEditor,
            PersistentLayoutModelReader persistentLayoutModelReader, LayoutModel layoutModel,
            int dimensions, CommandManager.FocusDelegate focus)
            : base(focus)
        {
            _layoutEditor = layoutEditor;
            _persistentLayoutModelReader = persistentLayoutModelReader;
            _layoutModel = layoutModel;
            _dimensions = dimensions;
        }

        protected override void ExecuteCore()
        {
            if (_createdPersistLayout == null)
            {
                _createdLayoutId = _layoutModel.CreateLayout(_createdLayoutId, A.MF.IQ(281118), _dimensions,
                    Properties.Settings.Default.GridCellSizeX, 
                    Properties.Settings.Default.GridCellSizeY, A.OF.IQ(94223) != 0).ID;
            }
            else
            {
                Layout tempLayout;
                // The reader hands back the re-added Layout, and its ID is taken from that object,
                // so _createdLayoutId matches what the model now holds.
                _persistentLayoutModelReader.AddPersistentLayout(_createdPersistLayout, out tempLayout, A.OF.IQ(94227));
                _createdLayoutId = tempLayout.ID;
            }
            // Both branches end here, so redo and the first run alike leave the editor showing the
            // created layout.
            _layoutEditor.CurrentLayout = _layoutModel.GetLayout(_createdLayoutId);
        }

        protected override void UnExecuteCore()
        {
            Layout layout = _layoutModel.GetLayout(_createdLayoutId);
            // The snapshot must be taken before RemoveLayout, while the model still holds the
            // layout; redo depends on it.
            _createdPersistLayout = PersistentLayoutModelWriter.SavePersistentLayout(layout);
            _layoutModel.RemoveLayout(layout);
            _createdLayoutId = Guid.Empty;
        }
    }
}
