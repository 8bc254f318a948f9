/*
 * Holds the shared state of an ActionPad GUI editor: the library, media manager and show-file
 * manager passed in, an undo/redo wrapper, a registry of view-model factories for the control
 * kinds, the selected control manager and a copy/cut buffer. The constructor builds the undo/redo
 * wrapper and the factory registry, then fills the registry using the library and media manager.
 * Setting SelectedControlManager moves the library's refresh-property and tab-page-name event
 * handlers from the old manager to the new one and switches which of them is active. The copy
 * methods only store and return the buffer; callers decide what the data means.
 */
using Torverex.Content.ActionPad.Controls;
using Torverex.Content.ActionPad.Controls.ViewModel;
using Torverex.Content.MediaLibrary;
using SympholightCore.ActionPad;
using Sympholight.Commands;
using Sympholight.Commands.ActionPad;
using Torverex.Contracts.Internal.ShowManagement.Persistence;
using Torverex.Base.Data;

namespace Sympholight.ActionPad
{
    public class GuiEditorCore
    {
        /// <summary>
        /// 編集対象のActionPadコントロールマネージャ
        /// </summary>
        Sympholight.ActionPad.Controls.ControlManager _selectedControlManager = null;
        /// <summary>
        /// 編集中のアクションパッドのundoredoマネージャ
        /// </summary>
        readonly GuiEditorUndoRedoManager GuiEditorUndoRedoManager;

        #region copy
        /// <summary>
        /// Buffered copy or cut payload of any type; null means the buffer is empty, as HasCopyData
        /// reports.
        /// </summary>
        object _copyData;
        /// <summary>
        /// Set together with the payload by SetCopyData; ClearCopyData does not reset it, so
        /// IsCopiedMode keeps returning the last value after a clear.
        /// </summary>
        bool _copyStatus;
        #endregion

        /// <summary>
        /// ユニークネーム生成用コンポーネント
        /// </summary>
        readonly UniqueNameComponent _uniqueNameComponent;

        /// <summary>
        /// コア側のGUIエディタライブラリ
        /// </summary>
        readonly ActionPadLibrary _actionPadLibrary;
        /// <summary>
        /// MediaManager
        /// </summary>
        readonly MediaManager _mediaManger;
        /// <summary>
        /// ShowFileManager
        /// </summary>
        readonly IShowFileManager _showFileManager;
        /// <summary>
        /// create viewModel
        /// </summary>
        readonly ApFactoryManager _apFactoryManager;

        /// <summary>
        /// constructor
        /// </summary>
        /// <param name="actionPadLibrary">コア側のGUIエディタライブラリ</param>
        /// <param name="editorDocument"></param>
        /// <param name="undoRedoManager"></param>
        /// <param name="focus"></param>
        public GuiEditorCore(ActionPadLibrary actionPadLibrary, MediaManager mediaManager, IShowFileManager showFileManager, IEditorDocument editorDocument, ICommandManager undoRedoManager, Sympholight.Commands.CommandManager.FocusDelegate focus)
        {
            // Wraps the given document, command manager and focus delegate so edits in this editor
            // go through one undo/redo object.
            GuiEditorUndoRedoManager = new GuiEditorUndoRedoManager(editorDocument, undoRedoManager, focus);
            // Read once here, so the UniqueNameComponent property keeps returning this instance; a
            // null actionPadLibrary throws here, before any field is assigned.
            _uniqueNameComponent = actionPadLibrary.DesignTimeContent.UniqueNameComponent;

            _actionPadLibrary = actionPadLibrary;
            _mediaManger = mediaManager;
            _showFileManager = showFileManager;
            _apFactoryManager = new ApFactoryManager();
            // These calls read the ActionPadLibrary and ApFactoryManager properties, which return
            // the fields set just above; moving them earlier would pass null library or registry
            // references.
            this.ApFactoryManager.Register(ApTabViewModelFactory.GetInstance(ActionPadLibrary, mediaManager));
            this.ApFactoryManager.Register(ApButtonViewModelFactory.GetInstance(ActionPadLibrary, mediaManager));
            this.ApFactoryManager.Register(ApToggleButtonViewModelFactory.GetInstance(ActionPadLibrary, mediaManager));
            this.ApFactoryManager.Register(ApImageViewModelFactory.GetInstance(ActionPadLibrary, mediaManager));
            this.ApFactoryManager.Register(ApLabelViewModelFactory.GetInstance(ActionPadLibrary, mediaManager));
            this.ApFactoryManager.Register(ApIFrameViewModelFactory.GetInstance(ActionPadLibrary, mediaManager));
            this.ApFactoryManager.Register(ApSliderViewModelFactory.GetInstance(ActionPadLibrary, mediaManager));
            this.ApFactoryManager.Register(ApColorPickerViewModelFactory.GetInstance(ActionPadLibrary, mediaManager));
            this.ApFactoryManager.Register(ApColorPickerWheelViewModelFactory.GetInstance(ActionPadLibrary, mediaManager));

        }

        /// <summary>
        /// GUI用エディタライブラリmanager
        /// </summary>
        public ActionPadLibrary ActionPadLibrary => _actionPadLibrary;
        /// <summary>
        /// MediaManager
        /// </summary>
        public MediaManager MediaManager => _mediaManger;
        /// <summary>
        /// ShowFileManager
        /// </summary>
        public IShowFileManager ShowFileManager => _showFileManager;
        /// <summary>
        /// create viewModel
        /// </summary>
        public ApFactoryManager ApFactoryManager => _apFactoryManager;
        /// <summary>
        /// ユニークネーム生成用コンポーネント
        /// </summary>
        public UniqueNameComponent UniqueNameComponent => _uniqueNameComponent;

        /// <summary>
        /// アンドゥリドゥマネージャ
        /// </summary>
        public GuiEditorUndoRedoManager UndoRedoManager => GuiEditorUndoRedoManager;

        /// <summary>
        /// 選択されているコントロールマネージャ
        /// </summary>
        public Sympholight.ActionPad.Controls.ControlManager SelectedControlManager
        {
            get { return _selectedControlManager; }
            set
            {
                // Reassigning the same manager does nothing, which keeps its handlers from being
                // attached twice.
                if (_selectedControlManager != value)
                {
                    if (_selectedControlManager != null)
                    {
                        // The outgoing manager is deactivated and detached from both library
                        // events, so only one manager reacts to them at a time.
                        _selectedControlManager.SetActive(false);
                        _actionPadLibrary.ApRefreshProperty -= _selectedControlManager.OnApRefreshProperty;
                        _actionPadLibrary.ApGetTabpageName -= _selectedControlManager.OnApTabpageName;
                    }
                    _selectedControlManager = value;
                    // Assigning null leaves no manager subscribed or active.
                    if (_selectedControlManager != null)
                    {
                        // Handlers are attached before SetActive(true), the reverse of the
                        // teardown order above.
                        _actionPadLibrary.ApRefreshProperty += _selectedControlManager.OnApRefreshProperty;
                        _actionPadLibrary.ApGetTabpageName += _selectedControlManager.OnApTabpageName;
                        _selectedControlManager.SetActive(true);
                    }
                }
            }
        }

        #region CopyMethod

        /// <summary>
        /// コピーデータセット
        /// </summary>
        /// <param name="data"></param>
        /// <param name="isCopied"></param>
        public void SetCopyData(object data, bool isCopied)
        {
            // Stores the reference as given; passing null data empties the buffer for HasCopyData
            // even when isCopied is true.
            _copyData = data;
            _copyStatus = isCopied;
        }
        /// <summary>
        /// コピー・カットデータ取得
        /// </summary>
        /// <returns></returns>
        public object GetCopyData()
        {
            return _copyData;
        }
        /// <summary>
        /// コピーデータ有無
        /// </summary>
        /// <returns></returns>
        public bool HasCopyData()
        {
            // Only the payload decides this; the copy flag is not consulted.
            if (_copyData != null) return true;
            return false;
        }
        /// <summary>
        /// CopyStatusチェック
        /// </summary>
        /// <returns></returns>
        public bool IsCopiedMode()
        {
            return _copyStatus;
        }
        

        /// <summary>
        /// コピーデータ削除
        /// </summary>
        public void ClearCopyData()
        {
            // Only the payload is cleared; the flag read by IsCopiedMode keeps its value.
            _copyData = null;
        }
        #endregion
    }
}
