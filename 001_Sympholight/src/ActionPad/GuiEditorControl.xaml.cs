namespace Sympholight.ActionPad
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Globalization;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Navigation;

    using ActiproSoftware.Windows;
    using ActiproSoftware.Windows.Controls.Editors;
    using ActiproSoftware.Windows.Controls.Ribbon.Controls;

    using Torverex.Content.ActionPad.Controls.ContentModel;
    using Torverex.Content.Model;
    using SympholightCore.ActionPad;

    using log4net;

    using Sympholight.Commands.ActionPad;
    using Sympholight.Properties;
    using Sympholight.ActionPad.Controls;

    /// <summary>
    /// GuiEditorControl
    /// </summary>
    public partial class GuiEditorControl : UserControl, IDisposable
    {
        /// <summary>
        /// コントロールのコピー可否
        /// </summary>
        public static DependencyProperty CanCopyControlsProperty = DependencyProperty.Register("CanCopyControls", typeof(Boolean), typeof(GuiEditorControl), new FrameworkPropertyMetadata(false, null));

        /// <summary>
        /// コントロールの貼り付け可否
        /// </summary>
        public static DependencyProperty CanPasteControlsProperty = DependencyProperty.Register("CanPasteControls", typeof(Boolean), typeof(GuiEditorControl), new FrameworkPropertyMetadata(false, null));

        /// <summary>
        /// コントロールの削除可否
        /// </summary>
        public static DependencyProperty CanDeleteControlsProperty = DependencyProperty.Register("CanDeleteControls", typeof(Boolean), typeof(GuiEditorControl), new FrameworkPropertyMetadata(false, null));

        /// <summary>
        /// ActionPadLogger
        /// </summary>
        private ILog actionPadLogger;

        /// <summary>
        /// GuiEditor Proxy
        /// </summary>
        private readonly GuiEditorProxy editorProxy;

        /// <summary>
        /// GuiEditor スクリプトハンドラ
        /// </summary>
        private readonly GuiEditorWebScriptHandler editorScriptHandler;

        /// <summary>
        /// Undo/Redo の管理。
        /// </summary>
        private readonly GuiEditorUndoRedoManager editorUndoRedoManager;

        /// <summary>
        /// Disposed command process flag.
        /// </summary>
        private bool disposed;

        /// <summary>
        /// The dispose in progress flag.
        /// </summary>
        private bool disposeInProgress;

        /// <summary>
        /// キーバインディング登録済みフラグ
        /// </summary>
        private bool isNavigatingImageEditor;

        /// <summary>
        /// 貼り付けオブジェクトリスト.
        /// </summary>
        private List<string> pasteObjectList;

        /// <summary>
        /// 貼り付け段数 上下.
        /// </summary>
        private int pastTateOffset;

        /// <summary>
        /// 貼り付け段数 左右.
        /// </summary>
        private int pastYokoOffset;

        /// <summary>
        /// 環境定義
        /// </summary>
        private readonly GuiEditorConfiguration guiEditorConfiguration;

        /// <summary>
        /// デザイン情報
        /// </summary>
        private readonly DesignTimeContentObject spec;

        /// <summary>
        /// 管理コントロール
        /// </summary>
        private readonly ControlManager controlManager;

        /// <summary>
        /// ActionPad を開く
        /// </summary>
        private EventHandler actionPadOpening;

        /// <summary>
        /// Initializes a new instance of the <see cref="GuiEditorControl"/> class.
        /// コンストラクタ.
        /// </summary>
        /// <param name="guiEditorConfiguration">環境定義</param>
        /// <param name="spec">対象となる Ap</param>
        /// <param name="guiEditorCore">The GUI Editor core.</param>
        public GuiEditorControl(GuiEditorConfiguration guiEditorConfiguration, DesignTimeContentObject spec, GuiEditorCore guiEditorCore)
        {
            // The control manager is created before InitializeComponent, because the XAML command
            // CanExecute handlers read ControlManager.IsEditable.
            this.controlManager = new ControlManager(guiEditorCore, true, true, spec);

            // 操作情報の保存
            this.editorUndoRedoManager = guiEditorCore.UndoRedoManager;
            // Undo/redo changes prompt WPF to re-query CanExecute, so the Undo and Redo buttons
            // refresh their enabled state.
            this.editorUndoRedoManager.CollectionChanged += GuiEditorUndoRedoManagerOnCollectionChanged;

            this.InitializeComponent();

            // ObjectForScripting is set again after each navigation, so the page loaded in the
            // browser can call into the proxy. The proxy is created further down in this
            // constructor, before Initialize starts any navigation.
            this.guiEditorWebBrowser.Navigated += (s, e) =>
            {
                // スクリプトから私を見られるように設定
                this.guiEditorWebBrowser.ObjectForScripting = this.editorProxy;
            };

            this.editorScriptHandler = new GuiEditorWebScriptHandler(this.guiEditorWebBrowser);
            // This is stored on a static member, so the script handler of the most recently built
            // editor replaces any earlier one.
            ControlManager.EditorScriptHandler = this.editorScriptHandler;

            this.guiEditorConfiguration = guiEditorConfiguration;

            // The proxy needs the configuration, so this must come after the configuration field
            // is assigned on the line above.
            this.editorProxy = new GuiEditorProxy(spec.ID, this.ControlManager, this.editorUndoRedoManager, this.GuiEditorConfiguration, guiEditorCore);
            this.editorProxy.ZoomUpdateEventHandler += this.ProxyOnZoomUpdateEventHandler;

            this.spec = spec;

            KeyboardShortcutManager.CommandRegistry.KeyboardShortcutChanged += this.CommandRegistryKeyboardShortcutChanged;

            this.GuiEditorConfiguration.ActionPadUrlChanged += this.OnActionPadUrlChanged;

            // Set GuiEditorCore
            guiEditorCore.SelectedControlManager = this.ControlManager;

            // Register events
            this.ControlManager.SelectionChanged += this.HandleSelectionChanged;
        }

        /// <summary>
        /// Gets or sets a value indicating whether [can copy controls].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [can copy controls]; otherwise, <c>false</c>.
        /// </value>
        public bool CanCopyControls
        {
            get { return (bool)this.GetValue(CanCopyControlsProperty); }

            set { this.SetValue(CanCopyControlsProperty, value); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether [can paste controls].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [can paste controls]; otherwise, <c>false</c>.
        /// </value>
        public bool CanPasteControls
        {
            get { return (bool)this.GetValue(CanPasteControlsProperty); }

            set { this.SetValue(CanPasteControlsProperty, value); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether [can delete controls].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [can delete controls]; otherwise, <c>false</c>.
        /// </value>
        public bool CanDeleteControls
        {
            get { return (bool)this.GetValue(CanDeleteControlsProperty); }

            set { this.SetValue(CanDeleteControlsProperty, value); }
        }

        /// <summary>
        /// Gets the action pad logger.
        /// </summary>
        /// <value>The action pad logger.</value>
        private ILog ActionPadLogger
        {
            get
            {
                // The logger is created on first use and then cached.
                if (this.actionPadLogger == null)
                {
                    this.actionPadLogger = LogManager.GetLogger("root", "GuiEditorControl");
                }

                return this.actionPadLogger;
            }
        }

        /// <summary>
        /// プロキシーのズーム更新イベント ハンドラ。
        /// </summary>
        /// <param name="sender">オブジェクト</param>
        /// <param name="zoomUpdateEventArgs">イベント</param>
        private void ProxyOnZoomUpdateEventHandler(object sender, ZoomUpdateEventArgs zoomUpdateEventArgs)
        {
            // Zoom changes reported by the page move the slider, and the slider's handler sends
            // the value back to the page.
            this.guiEditorSlider.Value = zoomUpdateEventArgs.Percentage;
        }

        /// <summary>
        /// GUI Editor Undo/Redo マネージャコレクション変更ハンドラ。
        /// このイベント発生は箱の表示を更新
        /// </summary>
        /// <param name="sender">GUI Editor Undo/Redo マネージャ</param>
        /// <param name="eventArgs">イベントのパラメータ</param>
        private static void GuiEditorUndoRedoManagerOnCollectionChanged(object sender, EventArgs eventArgs)
        {
            CommandManager.InvalidateRequerySuggested();
        }

        /// <summary>
        /// 解放.
        /// </summary>
        public void Dispose()
        {
            // Any further Dispose call after the first does nothing. Only the handlers on
            // long-lived objects are removed here, because those objects would otherwise keep this
            // control referenced.
            if (this.disposeInProgress == false)
            {
                this.disposeInProgress = true;

                KeyboardShortcutManager.CommandRegistry.KeyboardShortcutChanged -= this.CommandRegistryKeyboardShortcutChanged;
                this.GuiEditorConfiguration.ActionPadUrlChanged -= this.OnActionPadUrlChanged;

                this.controlManager.Dispose();
            }
        }

        /// <summary>
        /// 環境定義を取得.
        /// </summary>
        public GuiEditorConfiguration GuiEditorConfiguration
        {
            get { return this.guiEditorConfiguration; }
        }

        /// <summary>
        /// 対象の ActionPad デザイン情報を取得.
        /// </summary>
        public DesignTimeContentObject Spec
        {
            get { return this.spec; }
        }

        /// <summary>
        /// 管理コントロール
        /// </summary>
        public ControlManager ControlManager
        {
            get { return this.controlManager; }
        }

        /// <summary>
        /// ActionPad を開くイベント
        /// </summary>
        public event System.EventHandler ActionPadOpening
        {
            add { this.actionPadOpening += value; }

            remove { this.actionPadOpening -= value; }
        }

        /// <summary>
        /// 初期化.
        /// </summary>
        public void Initialize()
        {
            // Initialize Web browser.
            var uri = new Uri(this.GuiEditorConfiguration.FileLocation + "/userdata/pages/index.html", UriKind.Absolute);

            this.guiEditorWebBrowser.Source = uri;

            this.guiEditorWebBrowser.LoadCompleted += this.GuiEditorWebBrowserOnLoadCompleted;

            // Bindings are added to the browser itself, because it takes key input away from the
            // WPF routing that the UserControl's command bindings rely on.
            this.RegisterCommands();
        }

        /// <summary>
        /// 有効化.
        /// </summary>
        public void Activated()
        {
            this.controlManager.Activated();
        }

        /// <summary>
        /// コマンドを登録する。
        /// </summary>
        private void RegisterCommands()
        {
            var commands = KeyboardShortcutManager.CommandRegistry.Commands.Values.ToList();

            if (commands.Count > 0)
            {
                // Commands are walked from last to first, so later entries in the registry are
                // bound first.
                for (var i = commands.Count - 1; i >= 0; i--)
                {
                    var routedUICommand = commands[i].Item1;

                    foreach (var keyGestureObj in routedUICommand.InputGestures)
                    {
                        var keyGesture = keyGestureObj as KeyGesture;

                        if (keyGesture != null)
                        {
                            // Plain C and V with no modifier are not bound on the browser, so
                            // those letters can still be typed as text. The same keys with Ctrl or
                            // any other modifier are bound as usual. For example, Ctrl+C is bound,
                            // but a bare C is left to the page.
                            if (keyGesture.Modifiers != ModifierKeys.None || (keyGesture.Key != Key.C && keyGesture.Key != Key.V))
                            {
                                this.guiEditorWebBrowser.InputBindings.Add(new KeyBinding(routedUICommand, keyGesture));
                            }
                        }
                    }
                }
            }

            // This flag marks that the editor key bindings are now on the browser.
            // HandleControlPreviewKeyDown uses it to decide whether to clear them or add them
            // again.
            this.isNavigatingImageEditor = true;
        }

        /// <summary>
        /// Gui editor Web browser on load completed.
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="navigationEventArgs">navigation event args.</param>
        private void GuiEditorWebBrowserOnLoadCompleted(object sender, NavigationEventArgs navigationEventArgs)
        {
            // Record the current dirty flag before creating the tab pages.
            var oldDirtyFlagState = this.Spec.Owner.IsDirty;

            var apContents = this.Spec.GetPropertyValue<CollectionPropertyValue<DesignTimeContentObject>, IList<RuntimeContentObject>>(ApContent.PropertyItems);

            // An Ap with no items gets one new tab page. Otherwise the existing content is loaded
            // and shown.
            if (apContents != null && apContents.Elements.Count > 0)
            {
                this.ControlManager.LoadShow();
            }
            else
            {
                this.editorScriptHandler.CreateTabPage(true);
            }

            // IsLoaded must be set before the script calls below. OnActionPadUrlChanged and
            // CheckSelectedNotNull both check it before they talk to the page.
            this.ControlManager.IsLoaded = true;
            // This sets the starting zoom. The slider's ValueChanged handler passes 70 on to the
            // page as a Zoom call.
            this.guiEditorSlider.Value = 70;

            foreach (var apControl in this.Spec.GetPropertyValue<CollectionPropertyValue<DesignTimeContentObject>, IList<RuntimeContentObject>>(ApContent.PropertyItems) ?? new CollectionPropertyValue<DesignTimeContentObject>())
            {
                // Items that do not resolve to an ApImpl instance are skipped.
                var innerControl = this.ControlManager.ControlRuntimeContent.GetInstance(apControl.ID, false) as ApImpl;
                if (innerControl != null)
                {
                    innerControl.Rebuilt();
                }
            }

            this.editorScriptHandler.ShowTabbar(this.Spec.GetPropertyValue<bool, bool>(ApContent.PropertyShowTab));
            this.editorScriptHandler.SetTabbarBackground(this.Spec);

            // Restore the old dirty flag state after creating the tab pages and controls.
            if (oldDirtyFlagState == false)
            {
                this.Spec.Owner.IsDirty = false;
            }
        }

        /// <summary>
        /// ActionPad URL が変更された時に呼び出される処理.
        /// </summary>
        /// <param name="sender">オブジェクト.</param>
        /// <param name="e">イベント.</param>
        private void OnActionPadUrlChanged(object sender, EventArgs e)
        {
            try
            {
                // Dispatcher.Invoke is used because this event may be raised from a thread other
                // than the UI thread. The browser may only be used on the UI thread. When there is
                // no Application, nothing happens.
                Application.Current?.Dispatcher?.Invoke(() =>
                {
                    this.ActionPadLogger.Info("ActionPadUrlが変更されました。ActionPad URL: " + this.GuiEditorConfiguration.ActionPadUrl);

                    // The page is only notified once it has finished loading. Before then, the
                    // script function may not exist yet.
                    if (this.ControlManager.IsLoaded)
                    {
                        this.guiEditorWebBrowser?.InvokeScript("UpdateCustomRootUrl", this.GuiEditorConfiguration.ActionPadUrl);

                        this.ActionPadLogger.Info("ActionPad URL の更新を JavaScript に通知しました。");
                    }
                });
            }
            catch (Exception ex)
            {
                this.ActionPadLogger.Error("ネットワーク変更時、例外が発生しました。" + ex?.ToString());
            }
        }

        /// <summary>
        /// Ap上のコントロールの取得
        /// </summary>
        /// <returns>コントロールの有無</returns>
        private bool IsExistedApControl()
        {
            var returnValue = this.guiEditorWebBrowser.InvokeScript("IsExistedApControl");
            // A script result that is not a bool, including null, is treated as meaning there is
            // no control.
            if (returnValue is bool)
            {
                return (bool)returnValue;
            }

            return false;
        }

        /// <summary>
        /// Paste Command Executed.
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="e">Aquired Event.</param>
        private void PasteCommandExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            // Pasting is skipped while IsExistedApControl reports true, so the page can handle
            // Ctrl+V itself.
            if (this.CanPasteControls && !this.IsExistedApControl())
            {
                this.RunPaste(1);
            }
        }

        /// <summary>
        /// 削除コマンド有効可否.
        /// </summary>
        /// <param name="sender">ソース.</param>
        /// <param name="e">イベント.</param>
        private void DeleteCommandCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // This follows viewer mode: commands are disabled while the editor is not editable.
            e.CanExecute = this.ControlManager.IsEditable;
        }

        /// <summary>
        /// Delete Command Executed.
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="e">Aquired Event Arg.</param>
        private void DeleteCommandExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            var selectedNames = this.guiEditorWebBrowser.InvokeScript("GetSelectedNames");

            // The script returns a JavaScript array as a COM object. Its length and each element
            // are read by reflection through the property names "length", "0", "1" and so on.
            var type = selectedNames.GetType();

            var selectedNamesCount = (int)type.InvokeMember("length", System.Reflection.BindingFlags.GetProperty, null, selectedNames, null);

            // An empty selection records no undo entry.
            if (selectedNamesCount > 0)
            {
                List<string> deleteObjectList = new List<string>();

                for (var i = 0; i < selectedNamesCount; i++)
                {
                    // The index is formatted with the invariant culture so the property name is
                    // always plain digits.
                    var name = (string)type.InvokeMember(i.ToString(CultureInfo.InvariantCulture), System.Reflection.BindingFlags.GetProperty, null, selectedNames, null);
                    deleteObjectList.Add(name);
                }

                this.editorUndoRedoManager.RecordRemoveControlsCommand(this.Spec.ID, deleteObjectList);
            }
        }

        /// <summary>
        /// 元に戻すコマンド 実行.
        /// </summary>
        /// <param name="sender">ソース.</param>
        /// <param name="e">イベント.</param>
        private void UndoCommandExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            this.editorUndoRedoManager.Undo();
        }

        /// <summary>
        /// やり直しコマンド 実行.
        /// </summary>
        /// <param name="sender">ソース.</param>
        /// <param name="e">イベント.</param>
        private void RedoCommandExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            this.editorUndoRedoManager.Redo();
        }

        /// <summary>
        /// コピーコマンド 実行: the selected controls become what the next paste copies, starting
        /// again from no offset.
        /// </summary>
        /// <param name="sender">ソース.</param>
        /// <param name="e">イベント.</param>
        private void CopyCommandExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            if (this.CanCopyControls && !this.IsExistedApControl())
            {
                this.pasteObjectList = this.ControlManager.SelectedViewModels.Select(v => v.Spec.ID.ToString()).ToList();
                this.pastYokoOffset = 0;
                this.pastTateOffset = 0;
                this.CanPasteControls = this.pasteObjectList.Count > 0;
            }
        }

        /// <summary>
        /// 元に戻すコマンド 有効可否.
        /// </summary>
        /// <param name="sender">ソース.</param>
        /// <param name="e">イベント.</param>
        private void UndoCommandCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = this.ControlManager.IsEditable && this.editorUndoRedoManager.CanUndo;
        }

        /// <summary>
        /// やり直しコマンド 有効可否.
        /// </summary>
        /// <param name="sender">ソース.</param>
        /// <param name="e">イベント.</param>
        private void RedoCommandCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = this.ControlManager.IsEditable && this.editorUndoRedoManager.CanRedo;
        }

        /// <summary>
        /// 選択変更: copying and deleting need at least one selected control.
        /// </summary>
        /// <param name="sender">ソース.</param>
        /// <param name="e">イベント.</param>
        private void HandleSelectionChanged(object sender, EventArgs e)
        {
            this.CanCopyControls = this.CanDeleteControls = this.ControlManager.SelectedViewModels.Count > 0;
        }


        /// <summary>
        /// 左揃えコマンド 実行.
        /// </summary>
        /// <param name="sender">ソース.</param>
        /// <param name="e">イベント.</param>
        private void AlignLeftCommandExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            this.guiEditorWebBrowser.InvokeScript("AlignLeft");
        }

        /// <summary>
        /// 中央揃え(水平)コマンド 実行.
        /// </summary>
        /// <param name="sender">ソース.</param>
        /// <param name="e">イベント.</param>
        private void AlignHorizontalCenterCommandExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            this.guiEditorWebBrowser.InvokeScript("AlignHorizontalCenter");
        }

        /// <summary>
        /// 右揃えコマンド 実行.
        /// </summary>
        /// <param name="sender">ソース.</param>
        /// <param name="e">イベント.</param>
        private void AlignRightCommandExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            this.guiEditorWebBrowser.InvokeScript("AlignRight");
        }

        /// <summary>
        /// 上合わせコマンド 実行.
        /// </summary>
        /// <param name="sender">ソース.</param>
        /// <param name="e">イベント.</param>
        private void AlignTopCommandExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            this.guiEditorWebBrowser.InvokeScript("AlignTop");
        }

        /// <summary>
        /// 中央揃え(垂直)コマンド 実行.
        /// </summary>
        /// <param name="sender">ソース.</param>
        /// <param name="e">イベント.</param>
        private void AlignVerticalCenterCommandExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            this.guiEditorWebBrowser.InvokeScript("AlignVerticalCenter");
        }

        /// <summary>
        /// 下合わせコマンド 実行.
        /// </summary>
        /// <param name="sender">ソース.</param>
        /// <param name="e">イベント.</param>
        private void AlignBottomCommandExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            this.guiEditorWebBrowser.InvokeScript("AlignBottom");
        }

        /// <summary>
        /// 左右を均等に配置コマンド 実行.
        /// </summary>
        /// <param name="sender">ソース.</param>
        /// <param name="e">イベント.</param>
        private void SpaceHorizontallyCommandExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            this.guiEditorWebBrowser.InvokeScript("SpaceHorizontally");
        }

        /// <summary>
        /// 上下を均等に配置コマンド 実行.
        /// </summary>
        /// <param name="sender">ソース.</param>
        /// <param name="e">イベント.</param>
        private void SpaceVerticallyCommandExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            this.guiEditorWebBrowser.InvokeScript("SpaceVertically");
        }

        /// <summary>
        /// 左合わせで均等に配置コマンド 実行.
        /// </summary>
        /// <param name="sender">ソース.</param>
        /// <param name="e">イベント.</param>
        private void DistributeLeftCommandExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            this.guiEditorWebBrowser.InvokeScript("DistributeLeft");
        }

        /// <summary>
        /// 横中央で均等に配置コマンド 実行.
        /// </summary>
        /// <param name="sender">ソース.</param>
        /// <param name="e">イベント.</param>
        private void DistributeHorizontalCenterCommandExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            this.guiEditorWebBrowser.InvokeScript("DistributeHorizontalCenter");
        }

        /// <summary>
        /// 右合わせで均等に配置コマンド 実行.
        /// </summary>
        /// <param name="sender">ソース.</param>
        /// <param name="e">イベント.</param>
        private void DistributeRightCommandExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            this.guiEditorWebBrowser.InvokeScript("DistributeRight");
        }

        /// <summary>
        /// 上合わせで均等に配置コマンド 実行.
        /// </summary>
        /// <param name="sender">ソース.</param>
        /// <param name="e">イベント.</param>
        private void DistributeTopCommandExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            this.guiEditorWebBrowser.InvokeScript("DistributeTop");
        }

        /// <summary>
        /// 縦合わせで均等に配置コマンド 実行.
        /// </summary>
        /// <param name="sender">ソース.</param>
        /// <param name="e">イベント.</param>
        private void DistributeVerticalCenterCommandExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            this.guiEditorWebBrowser.InvokeScript("DistributeVerticalCenter");
        }

        /// <summary>
        /// 下合わせで均等に配置コマンド 実行.
        /// </summary>
        /// <param name="sender">ソース.</param>
        /// <param name="e">イベント.</param>
        private void DistributeBottomCommandExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            this.guiEditorWebBrowser.InvokeScript("DistributeBottom");
        }

        /// <summary>
        /// 最前面コマンド 実行.
        /// </summary>
        /// <param name="sender">ソース.</param>
        /// <param name="e">イベント.</param>
        private void BringToFrontCommandExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            this.guiEditorWebBrowser.InvokeScript("BringToFront");
        }

        /// <summary>
        /// 前面コマンド 実行.
        /// </summary>
        /// <param name="sender">ソース.</param>
        /// <param name="e">イベント.</param>
        private void BringForwardCommandExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            this.guiEditorWebBrowser.InvokeScript("BringForward");
        }

        /// <summary>
        /// 背面コマンド 実行.
        /// </summary>
        /// <param name="sender">ソース.</param>
        /// <param name="e">イベント.</param>
        private void SendBackwardCommandExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            this.guiEditorWebBrowser.InvokeScript("SendBackward");
        }

        /// <summary>
        /// 最背面コマンド 実行.
        /// </summary>
        /// <param name="sender">ソース.</param>
        /// <param name="e">イベント.</param>
        private void SendToBackCommandExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            this.guiEditorWebBrowser.InvokeScript("SendToBack");
        }

        /// <summary>
        /// ブラウザで実行.
        /// </summary>
        /// <param name="sender">ソース.</param>
        /// <param name="e">イベント.</param>
        private void RunInBrowserCommandExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            // Handlers of ActionPadOpening can set Cancel to stop the browser from opening, for
            // example when the panel must be saved first.
            var eventArg = new CancelEventArgs
            {
                Cancel = false
            };
            // The handler gets a CancelEventArgs passed as plain EventArgs, so subscribers must
            // cast it to reach Cancel.
            this.actionPadOpening?.Invoke(this, eventArg);

            if (eventArg.Cancel)
            {
                return; // 本人がCancelを望むなら処理なしで返す
            }

            // ブラウザを起動
            Process.Start(this.GuiEditorConfiguration.ActionPadUrl);
        }

        /// <summary>
        /// Gui editor web browser load completed.
        /// </summary>
        /// <param name="sender">sender.</param>
        /// <param name="e">e value</param>
        private void GuiEditorWebBrowserLoadCompleted(object sender, NavigationEventArgs e)
        {
        }

        /// <summary>
        /// 貼り付け ボタンをクリック、 2 つ.
        /// </summary>
        /// <param name="sender">ボタン Fomato </param>
        /// <param name="e">Rootevent Args </param>
        private void PasteButton2Click(object sender, ExecuteRoutedEventArgs e)
        {
            this.RunPaste(2);
            e.Handled = false;
        }

        /// <summary>
        /// 貼り付け ボタンをクリック、 3 つ.
        /// </summary>
        /// <param name="sender">ボタン Fomato </param>
        /// <param name="e">Rootevent Args </param>
        private void PasteButton3Click(object sender, ExecuteRoutedEventArgs e)
        {
            this.RunPaste(3);
            e.Handled = false;
        }

        /// <summary>
        /// 貼り付け ボタンをクリック、 5 つ.
        /// </summary>
        /// <param name="sender">ボタン Fomato </param>
        /// <param name="e">Rootevent Args </param>
        private void PasteButton5Click(object sender, ExecuteRoutedEventArgs e)
        {
            this.RunPaste(5);
            e.Handled = false;
        }

        /// <summary>
        /// 貼り付け ボタンをクリック、 8 つ.
        /// </summary>
        /// <param name="sender">ボタン Fomato </param>
        /// <param name="e">Rootevent Args </param>
        private void PasteButton8Click(object sender, ExecuteRoutedEventArgs e)
        {
            this.RunPaste(8);
            e.Handled = false;
        }

        /// <summary>
        /// 貼り付け ボタンをクリック、カスタム.
        /// </summary>
        /// <param name="sender">ボタン Fomato </param>
        /// <param name="e">Rootevent Args </param>
        private void PasteButtonCustomClick(object sender, ExecuteRoutedEventArgs e)
        {
            var nDlg = new DuplicateDialog
            {
                Owner = Application.Current.MainWindow,
                WindowStartupLocation = WindowStartupLocation.CenterScreen
            };

            // ShowDialog returns null or false on cancel, and nothing is pasted in that case. An
            // empty count box pastes nothing either.
            var ret = nDlg.ShowDialog();
            if (ret == true)
            {
                if (nDlg.HoriontalOffsetEditBox.Value != null)
                {
                    this.RunPaste((int)nDlg.HoriontalOffsetEditBox.Value);
                }
            }

            e.Handled = false;
        }

        /// <summary>
        /// 貼り付け コマンドを呼び出します。
        /// </summary>
        /// <param name="multiErase">貼り付け回数。</param>
        private void RunPaste(int multiErase)
        {
            // An empty grid box counts as 0, which pastes every copy at the same offset step.
            var xcell = this.TBox1.Value ?? 0;
            var ycell = this.TBox2.Value ?? 0;

            // The paste goes through the undo/redo manager so that it can be undone. The recorded
            // offsets are the values from before this paste; they are increased only after
            // recording.
            this.editorUndoRedoManager.RecordCopyPasteControlsCommand(this.Spec.ID, this.editorScriptHandler.GetActiveTabId(), multiErase, xcell, ycell, this.pasteObjectList, this.pastYokoOffset, this.pastTateOffset);

            // The offsets add up over repeated pastes, so each new paste starts after the copies
            // already placed. For example, a grid width of 20 with 3 copies moves the horizontal
            // offset on by 60. A grid of 0 leaves the offsets unchanged.
            this.pastYokoOffset += xcell * multiErase;
            this.pastTateOffset += ycell * multiErase;
        }

        /// <summary>
        /// コマンドショットカットキーバインディング変更.
        /// </summary>
        /// <param name="sender">ソース.</param>
        /// <param name="e">イベント.</param>
        private void CommandRegistryKeyboardShortcutChanged(object sender, KeyboardShortcutManager.KeyboardShortcutChangedEventArgs e)
        {
            // 変更されたコマンドごとにキーバインディングを更新
            foreach (RoutedUICommand command in e.ChangedCommands)
            {
                // Remove all input bindings associated with the command.
                var removeCommands = new List<InputBinding>();

                // Matching bindings are collected first and removed in a second loop, because
                // removing items from InputBindings while iterating over it would break the
                // enumeration.
                foreach (InputBinding inputBinding in this.guiEditorWebBrowser.InputBindings)
                {
                    if (inputBinding.Command == command)
                    {
                        removeCommands.Add(inputBinding);
                    }
                }

                foreach (var removeCommand in removeCommands)
                {
                    this.guiEditorWebBrowser.InputBindings.Remove(removeCommand);
                }

                // 新しいキーボードショートカットを登録
                foreach (var keyGestureObj in command.InputGestures)
                {
                    var keyGesture = keyGestureObj as KeyGesture;
                    if (keyGesture != null)
                    {
                        // The rule here must stay the same as the one in RegisterCommands. If they
                        // differ, changing a shortcut would bind bare C or V, which registering at
                        // load time never does.
                        if (keyGesture.Modifiers != ModifierKeys.None || (keyGesture.Key != Key.C && keyGesture.Key != Key.V))
                        {
                            this.guiEditorWebBrowser.InputBindings.Add(new KeyBinding(command, keyGesture));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Surface Grid Settings.
        /// </summary>
        private void SettingSurfaceGrid()
        {
            // 設定を反映
            if (this.toggleButtonSnapToGrid != null)
            {
                Settings.Default.SnapToGrid = this.toggleButtonSnapToGrid.IsChecked.GetValueOrDefault(false);
            }

            if (this.toggleButtonShowGrid != null)
            {
                Settings.Default.ShowGrid = this.toggleButtonShowGrid.IsChecked.GetValueOrDefault(false);
            }

            if (this.TBox1 != null)
            {
                Settings.Default.GridWidth = this.TBox1.Value.GetValueOrDefault(0);
            }

            if (this.TBox2 != null)
            {
                Settings.Default.GridHeight = this.TBox2.Value.GetValueOrDefault(0);
            }

            // The grid settings are saved on every change, so the last state is kept across
            // sessions. They are then pushed to the control manager.
            Settings.Default.Save();

            this.ControlManager.SetGrid(Settings.Default.SnapToGrid, Settings.Default.ShowGrid, Settings.Default.GridWidth, Settings.Default.GridHeight);
        }

        private void GridwidthEditBoxValueChanged(object sender, PropertyChangedRoutedEventArgs<int?> e)
        {
            this.SettingSurfaceGrid();
        }

        private void GridheightEditBoxValueChanged(object sender, PropertyChangedRoutedEventArgs<int?> e)
        {
            this.SettingSurfaceGrid();
        }

        private void GridwidthEditBoxPreviewKeyUp(object sender, KeyEventArgs e)
        {
            // Key-up reads the text while it is being typed, so the grid updates before the edit
            // box commits its value.
            var senderEditor = e.OriginalSource as MaskedTextBox;

            if (!string.IsNullOrEmpty(senderEditor?.Text))
            {
                // The masked box is expected to hold only digits. Other text would make Convert
                // throw.
                var tb1Value = Convert.ToInt32(senderEditor.Text, CultureInfo.InvariantCulture);

                // The value is assigned only when it differs, because setting it raises
                // ValueChanged, which saves the settings and updates the grid again.
                if (this.TBox1.Value != tb1Value)
                {
                    // 更新の無いときは、TBox1 更新すると無限ループに成るので由.
                    this.TBox1.Value = tb1Value;
                }
            }
        }

        private void GridheightEditBoxPreviewKeyUp(object sender, KeyEventArgs e)
        {
            var senderEditor = e.OriginalSource as MaskedTextBox;

            if (!string.IsNullOrEmpty(senderEditor?.Text))
            {
                var tb2Value = Convert.ToInt32(senderEditor.Text, CultureInfo.InvariantCulture);

                if (this.TBox2.Value != tb2Value)
                {
                    // 更新の無いときは、TBox2 更新すると無限ループに成るので由.
                    this.TBox2.Value = tb2Value;
                }
            }
        }

        private void BtnSnapToGridClick(object sender, RoutedEventArgs e)
        {
            this.SettingSurfaceGrid();
        }

        private void BtnShowGridClick(object sender, RoutedEventArgs e)
        {
            this.SettingSurfaceGrid();
        }

        /// <summary>
        /// ズームスライダーのイベント.
        /// </summary>
        /// <param name="sender">バインド元</param>
        /// <param name="e">イベント記録</param>
        private void GuiEditorSliderOnValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // The slider can raise ValueChanged during InitializeComponent, before percentageText
            // and the script handler exist. Those early changes are ignored.
            if (this.percentageText != null && this.editorScriptHandler != null)
            {
                // The slider's double value is cut to a whole percent, from 10 to 400, before it
                // is shown and sent to the page.
                var percentage = (int)e.NewValue;
                this.percentageText.Text = percentage.ToString();
                this.editorScriptHandler.RunCustom("Zoom", percentage, string.Empty);
            }
        }

        /// <summary>
        /// Grid Width Edit Box Preview Mouse Left Button Down を扱います。
        /// </summary>
        /// <param name="sender">ソース.</param>
        /// <param name="e">イベントの引数。</param>
        private void HandleGridwidthEditBoxPreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Clicking a grid box first clears the selection on the page, which moves the key
            // focus off the selected controls.
            this.editorScriptHandler.UnselectAll();
        }

        /// <summary>
        /// グリッド高さ編集ボックスプレビューマウス左ボタンを扱います。
        /// </summary>
        /// <param name="sender">ソース。</param>
        /// <param name="e">イベントの引数。</param>
        private void HandleGridheightEditBoxPreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.editorScriptHandler.UnselectAll();
        }

        /// <summary>
        /// ビューアモードコマンド 実行.
        /// </summary>
        /// <param name="sender">ソース.</param>
        /// <param name="e">イベント。</param>
        private void ViewerModeCommandExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            // When the viewer toggle is checked, editing is turned off. The page is then told the
            // mode changed, so it can update how it displays.
            if (this.toggleButtonViewer.IsChecked.HasValue)
            {
                this.ControlManager.IsEditable = this.toggleButtonViewer.IsChecked.Value ? false : true;
                this.editorScriptHandler.ModeChanged();
            }
        }

        private void AlignLeftCommandCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Like every CanExecute handler below, this returns ControlManager.IsEditable, so
            // these commands are disabled in viewer mode.
            e.CanExecute = this.ControlManager.IsEditable;
        }

        // 中央揃え(水平)コマンド 実行可能可否.
        // @param { senderオブジェクト。ソース。 } sender
        // @param { senderオブジェクト。ソース。 } e イベント.
        private void AlignHorizontalCenterCommandCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = this.ControlManager.IsEditable;
        }

        // 右揃えコマンド 実行可能可否.
        // @param { senderオブジェクト。ソース。 } sender
        // @param { senderオブジェクト。ソース。 } e イベント.
        private void AlignRightCommandCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = this.ControlManager.IsEditable;
        }

        // 上合わせコマンド 実行可能可否.
        // @param { senderオブジェクト。ソース。 } sender
        // @param { senderオブジェクト。ソース。 } e イベント.
        private void AlignTopCommandCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = this.ControlManager.IsEditable;
        }

        // 中央揃え(垂直)コマンド 実行可能可否.
        // @param { senderオブジェクト。ソース。 } sender
        // @param { senderオブジェクト。ソース。 } e イベント.
        private void AlignVerticalCenterCommandCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = this.ControlManager.IsEditable;
        }

        // 下合わせコマンド 実行可能可否.
        // @param { senderオブジェクト。ソース。 } sender
        // @param { senderオブジェクト。ソース。 } e イベント.
        private void AlignBottomCommandCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = this.ControlManager.IsEditable;
        }

        // 左右を均等に配置コマンド 実行可能可否.
        // @param { senderオブジェクト。ソース。 } sender
        // @param { senderオブジェクト。ソース。 } e イベント.
        private void SpaceHorizontallyCommandCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = this.ControlManager.IsEditable;
        }

        // 上下を均等に配置コマンド 実行可能可否.
        // @param { senderオブジェクト。ソース。 } sender
        // @param { senderオブジェクト。ソース。 } e イベント.
        private void SpaceVerticallyCommandCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = this.ControlManager.IsEditable;
        }

        // 左合わせで均等に配置コマンド 実行可能可否.
        // @param { senderオブジェクト。ソース。 } sender
        // @param { senderオブジェクト。ソース。 } e イベント.
        private void DistributeLeftCommandCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = this.ControlManager.IsEditable;
        }

        // 横中央で均等に配置コマンド 実行可能可否.
        // @param { senderオブジェクト。ソース。 } sender
        // @param { senderオブジェクト。ソース。 } e イベント.
        private void DistributeHorizontalCenterCommandCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = this.ControlManager.IsEditable;
        }

        // 右合わせで均等に配置コマンド 実行可能可否.
        // @param { senderオブジェクト。ソース。 } sender
        // @param { senderオブジェクト。ソース。 } e イベント.
        private void DistributeRightCommandCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = this.ControlManager.IsEditable;
        }

        // 上合わせで均等に配置コマンド 実行可能可否.
        // @param { senderオブジェクト。ソース。 } sender
        // @param { senderオブジェクト。ソース。 } e イベント.
        private void DistributeTopCommandCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = this.ControlManager.IsEditable;
        }

        // 縦合わせで均等に配置コマンド 実行可能可否.
        // @param { senderオブジェクト。ソース。 } sender
        // @param { senderオブジェクト。ソース。 } e イベント.
        private void DistributeVerticalCenterCommandCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = this.ControlManager.IsEditable;
        }

        // 下合わせで均等に配置コマンド 実行可能可否.
        // @param { senderオブジェクト。ソース。 } sender
        // @param { senderオブジェクト。ソース。 } e イベント.
        private void DistributeBottomCommandCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = this.ControlManager.IsEditable;
        }

        // 最前面コマンド 実行可能可否.
        // @param { senderオブジェクト。ソース。 } sender
        // @param { senderオブジェクト。ソース。 } e イベント.
        private void BringToFrontCommandCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = this.ControlManager.IsEditable;
        }

        // 前面コマンド 実行可能可否.
        // @param { senderオブジェクト。ソース。 } sender
        // @param { senderオブジェクト。ソース。 } e イベント.
        private void BringForwardCommandCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = this.ControlManager.IsEditable;
        }

        // 背面コマンド 実行可能可否.
        // @param { senderオブジェクト。ソース。 } sender
        // @param { senderオブジェクト。ソース。 } e イベント.
        private void SendBackwardCommandCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = this.ControlManager.IsEditable;
        }

        // 最背面コマンド 実行可能可否.
        // @param { senderオブジェクト。ソース。 } sender
        // @param { senderオブジェクト。ソース。 } e イベント.
        private void SendToBackCommandCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = this.ControlManager.IsEditable;
        }

        /// <summary>
        /// Check Selected not null.
        /// </summary>
        /// <returns>bool value.</returns>
        private bool CheckSelectedNotNull()
        {
            // This returns false until the page has loaded, so the script is never called before
            // the editor script exists.
            if (this.ControlManager.IsLoaded)
            {
                var ary = this.editorScriptHandler.GetSelectedControls();

                if (ary != null)
                {
                    return ary.Count > 0;
                }

                return false;
            }

            return false;
        }

        /// <summary>
        /// キーダウンプレビュー処理.
        /// </summary>
        /// <param name="sender">ソース.</param>
        /// <param name="e">イベントの引数.</param>
        private void HandleControlPreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Remove key binding when placing virtual keyboard
            if (this.isNavigatingImageEditor)
            {
                // Only these four keys are checked, because they are the ones that would otherwise
                // be caught by editor bindings while the user is typing on the page.
                if (e.Key == Key.Delete || e.Key == Key.Back || e.Key == Key.Space || e.Key == Key.Enter)
                {
                    if (this.IsExistedApControl())
                    {
                        // Clearing every binding on the browser lets Delete, Backspace, Space and
                        // Enter reach the page's own input field instead of firing editor
                        // commands. The flag is reset so that the next key press outside that
                        // field can register the bindings again.
                        this.guiEditorWebBrowser.InputBindings.Clear();
                        this.isNavigatingImageEditor = false;
                        return;
                    }
                }
            }

            // Add key binding when being out of Virtual keyboard callback
            if (!this.isNavigatingImageEditor && !this.IsExistedApControl())
            {
                // RegisterCommands adds bindings without removing earlier ones, so this call runs
                // only after the clear above has set the flag to false. The flag comes back as
                // true afterwards, which stops a second registration on later key presses.
                this.RegisterCommands();
            }
        }
    }
}
