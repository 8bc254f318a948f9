/*
 * Undoable command that deletes one layout from its layout model and can restore it. ExecuteCore
 * records the layout's position in the model's list, whether it was the editor's current layout,
 * and a persistent copy from PersistentLayoutModelWriter, and only then removes it. UnExecuteCore
 * rebuilds the layout from that copy through the reader at the recorded index and makes it current
 * again if it was before.
 */
using System;
using Torverex.Devices.Arrangement;
using Sympholight.Commands;
using Sympholight.Common;
using Sympholight.Editor;
using SympholightCore.Arrangement;
using SympholightCore.ShowManagement.Persistence.LayoutModel;

namespace Sympholight.Commands.Layouts
{
    /// <summary>レイアウト削除コマンド</summary>
    public sealed class RemoveLayoutCommand : AbstractCommand
    {
        private readonly LayoutEditor _editor;
        private readonly Guid _eliminatedLayoutId;
        private readonly SympholightCore.Arrangement.PersistentLayoutModelReader _layoutModelReader;

        /// <summary>
        /// Set from the layout passed to the constructor; the layout itself is looked up again by
        /// id when the command runs.
        /// </summary>
        private readonly LayoutModel _layoutModel;
        private bool _wasCurrentLayout;
        private PersistentLayout _persistentLayout;
        private int _layoutIndex;

        /// <summary>コンストラクタ</summary>
        /// <param name="editor">The editor.</param>
        /// <param name="persistentLayoutModelReader">The persistent layout model reader.</param>
        /// <param name="layout">The layout model.</param>
        /// <param name="focus">Focus</param>
        public RemoveLayoutCommand(LayoutEditor editor, SympholightCore.Arrangement.PersistentLayoutModelReader persistentLayoutModelReader,  Layout layout, CommandManager.FocusDelegate focus)
            : base(focus)
        {
            _editor = editor;
            _layoutModelReader = persistentLayoutModelReader;
            _layoutModel = layout.Model;
            _eliminatedLayoutId = layout.ID;
        }

        /// <summary>コマンドを実行する(Do)。</summary>
        protected override void ExecuteCore()
        {
            using (new Common.Utils.MouseWaitCursor())
            {

                var layout = _layoutModel.GetLayout(_eliminatedLayoutId);
                _layoutIndex = _layoutModel.Layouts.IndexOf(layout);
                // Compares object identity with the editor's current layout, not ids.
                _wasCurrentLayout = ReferenceEquals(_editor.CurrentLayout, layout);
                // The copy is taken while the layout is still in the model, and it is the only
                // data undo has to rebuild it from.
                _persistentLayout = PersistentLayoutModelWriter.SavePersistentLayout(layout);
                _layoutModel.RemoveLayout(layout);
            }
        }

        /// <summary>コマンドの実行を取消す (Undo)。</summary>
        protected override void UnExecuteCore()
        {
            using (new Common.Utils.MouseWaitCursor())
            {
                // The reader creates a new Layout object, and that new instance is the one set as
                // current.
                _layoutModelReader.AddPersistentLayout(_persistentLayout, out Layout layout, _layoutIndex);
                if (_wasCurrentLayout)
                    _editor.CurrentLayout = layout;
            }
        }

        /// <summary>
        /// Undo is allowed only after ExecuteCore has stored the persistent copy.
        /// </summary>
        protected override bool CoreCanUnExecute()
        {
            return _persistentLayout != null;
        }
    }
}
