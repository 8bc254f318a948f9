/*
 * Writes one layout to a file through LayoutImExPorter as an undoable command. The file name,
 * porter and layout are fixed at construction, so every execution writes the same layout object to
 * the same path. Undo has no effect, and the exported file stays in place.
 */
using System;
using Torverex.Devices.Arrangement;
using SympholightCore.ShowManagement.Persistence.LayoutImExPort;
using Sympholight.Common;
using Sympholight.Common.Utils;

namespace Sympholight.Commands.Layouts
{
    public class ExportLayoutCommand : AbstractCommand
    {
        private readonly Layout _layout;
        private readonly LayoutImExPorter _layoutImExPorter;
        private readonly string _fileName;

        public ExportLayoutCommand(string fileName, LayoutImExPorter layoutImExPorter, Layout layout,
            CommandManager.FocusDelegate focus)
            : base(focus)
        {
            // Captured once; later edits to the layout before execution are still exported,
            // because the object itself is held, not a copy.
            _fileName = fileName;
            _layoutImExPorter = layoutImExPorter;
            _layout = layout;
        }

        protected override void ExecuteCore()
        {
            MouseWaitCursor mouseWaitCursor = null;
            try
            {
                // Any exception from the export is passed on, so Execute logs the failure; the
                // command still counts as executed.
                _layoutImExPorter.ExportModelLayoutToFile(_layout, _fileName);
            }
            catch (Exception e)
            {
                throw;
            }
            finally
            {
                mouseWaitCursor?.Dispose();
            }
        }

        /// <summary>
        /// Empty on purpose for this command: nothing in the model is changed by an export, so undo
        /// has nothing to reverse.
        /// </summary>
        protected override void UnExecuteCore()
        {
        }
    }
}
