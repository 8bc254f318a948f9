/*
 * Runs the scripting window: it keeps a tree of scripts, a set of open editors keyed by script,
 * and a console of compiler messages in step with the script model and script manager of the main
 * window. Model list events add or remove tree items and close editors. Manager events fill or
 * clear the console and mark the tree root when errors exist. Commands create, import, export,
 * delete and compile scripts, and each path that produces a script ends in OpenEditingWindow. That
 * method reuses or creates an editor through GetOrCreateEditor and can place an error marker at a
 * 1-based line and column.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using ActiproSoftware.Text;
using ActiproSoftware.Windows.Controls.SyntaxEditor.IntelliPrompt.Implementation;
using Torverex.Base.Collections;
using Torverex.Contracts.Internal.Common;
using Torverex.Contracts.Internal.EventArgs;
using SympholightCore.Scripting.Management;
using SympholightCore.Scripting.Model;
using Clipboard = System.Windows.Clipboard;
using MessageBox = Sympholight.MessageBoxThemed.MessageBox;
using ScriptManager = SympholightCore.Scripting.Management.ScriptManager;
using Sympholight;

namespace MelleVio
{
    /// <summary>
    ///     Interaction logic for ScriptingWindow.xaml
    /// </summary>
    public partial class ScriptingWindow
    {
        #region Events

        private void HandleScriptListChanged(object sender, ListChangedEventArgs<Script> e)
        {
            // Set and Reset swap the old items for the new ones. Initialized also tears down every
            // open editor and the whole tree, and then seeds a template when the window is showing
            // and the model is empty.
            switch(e.Action)
            {
                case ListAction.Added :
                    AddScripts(e);
                    break;
                case ListAction.Removed :
                    RemoveScripts(e);
                    break;
                case ListAction.Set : // a show's scripts loaded
                case ListAction.Reset :
                    RemoveScripts(e); // To remove Scripts from treeView
                    AddScripts(e); // To add Scripts to treeView
                    break;
                case ListAction.Initialized :
                    RemoveScripts(e); // To remove Scripts from treeView
                    // Editors are only closed here, not destroyed, and the dictionary is emptied
                    // right after rather than entry by entry as in CloseEditingWindow.
                    foreach(var editor in this.ScriptEditors.Values) // To remove Scripts from Docking tab
                    {
                        editor.Close();
                    }

                    this.ScriptEditors.Clear();
                    this.scriptRoot.Children.Clear();
                    if(this.IsVisible && this.scriptModel.Scripts.Count == 0)
                    {
                        // Add template if there is no script and the script window is visible
                        ExecutedNewScript(null, null);
                    }

                    break;
            }
        }

        private void HandleBeforeShowSave(object sender, EventArgs e)
        {
            // The dispatcher is captured in the constructor. When the event is raised from another
            // thread, Invoke runs Compile synchronously on that thread, so the raiser waits until
            // every editor has been saved.
            if(this.dispatcher.CheckAccess())
            {
                Compile();
                return;
            }

            this.dispatcher.Invoke(new Action(Compile));
        }

        private void Compile()
        {
            foreach(var editor in this.ScriptEditors.Values)
            {
                // The flag is read before SaveScript, so the decision to compile reflects the
                // editor's state before saving, whatever saving does to the flag.
                var modified = editor.IsModified;
                editor.SaveScript();
                if(modified)
                {
                    this.scriptManager.Compile(editor.Script, true);
                }
            }
        }

        private void AddScripts(ListChangedEventArgs<Script> eventArgs)
        {
            for(var i = 0; i < eventArgs.NewItems.Count; i++)
            {
                this.scriptRoot.Children.Add(new ScriptTreeScriptItem(eventArgs.NewItems[i]));
            }
        }

        private void RemoveScripts(ListChangedEventArgs<Script> eventArgs)
        {
            for(var i = 0; i < eventArgs.OldItems.Count; i++)
            {
                var scriptToRemove = eventArgs.OldItems[i];
                // The editor is closed before the tree item is removed, so a removed script leaves
                // neither a tab nor a node.
                CloseEditingWindow(scriptToRemove);
                // Walks backwards so that RemoveAt does not shift the entries still to be visited.
                // The loop does not stop at the first match, so every tree item for the script is
                // removed.
                for(var scriptIndex = this.scriptRoot.Children.Count - 1;
                    scriptIndex >= 0;
                    scriptIndex--)
                {
                    if(this.scriptRoot.Children[scriptIndex] is ScriptTreeScriptItem scriptInTree
                        && scriptInTree.Script == scriptToRemove)
                    {
                        this.scriptRoot.Children.RemoveAt(scriptIndex);
                    }
                }
            }
        }
        #endregion

        #region Constructors

        public ScriptingWindow()
        {
            // InitializeComponent must run first, because the named elements such as
            // TreeView_ScriptsView are used later in this constructor. The DataContext makes
            // CompilerMessageList and the tooltip properties available to bindings.
            this.InitializeComponent();
            this.DataContext = this;
            this.dispatcher = Dispatcher.CurrentDispatcher;
            UiCommands.PreventDelayLoading();

            this.scriptRoot = new ScriptTreeGenericItem(Localization.BN_Scripting_ScriptItemHeader_NoError);
            this.consoleDatagridMessages = new ObservableRangeCollection<ScriptCompilerMessage>();
            this.readOnlyConsoleMessages = new ReadOnlyObservableCollection<ScriptCompilerMessage>(this.consoleDatagridMessages);
            this.consoleDatagridMessages.Add(
                new ScriptCompilerMessage(ScriptCompilerMessage.MessageType.Info, DateTime.Now, Localization.BN_Scripting_Console_MsgCompilationStarted, ScriptsHeader, 0, 0)
            );

            // The model and the manager are only taken and subscribed when the application's main
            // window is a MainWindow; otherwise both fields stay null.
            if(Application.Current.MainWindow is MainWindow mainWindow)
            {
                this.scriptModel = mainWindow.Frontend.Backend.Models.ScriptModel;
                this.scriptManager = mainWindow.Frontend.Backend.Core.ScriptManager;
                this.scriptModel.ScriptListChanged += this.HandleScriptListChanged;
                this.scriptManager.BeforeShowSave += this.HandleBeforeShowSave;
                this.scriptManager.ClearCompileMessages += this.HandleClearCompileMessages;
                this.scriptManager.CompileMessage += this.HandleCompileMessage;
                this.scriptManager.HasCompileErrors += this.HandleScriptManagerHasCompileErrors;
            }

            // The tree is bound to a one-element list, so the root is the only top-level node and
            // every script item hangs beneath it.
            this.TreeView_ScriptsView.ItemsSource = new List<ScriptTreeGenericItem> { this.scriptRoot };
            // Takes the layout snapshot once the window has loaded, so that
            // DockSiteLayoutSerialize(false) restores the docking state as it was first shown.
            this.Loaded += (_, __) => this.DockSiteLayoutSerialize(true);
        }
        #endregion

        public ReadOnlyObservableCollection<ScriptCompilerMessage> CompilerMessageList => this.readOnlyConsoleMessages;

        private void HandleCompileMessage(object sender, ScriptMessageEventArgs e)
        {
            ScriptCompilerMessage.MessageType messageType;
            // Converts the manager's message kind to the console's kind. Any value other than the
            // three handled ones throws ArgumentOutOfRangeException.
            switch(e.Type)
            {
                case ScriptMessageEventArgs.MessageType.InfoMessage :
                    messageType = ScriptCompilerMessage.MessageType.Info;
                    break;
                case ScriptMessageEventArgs.MessageType.ErrorMessage :
                    messageType = ScriptCompilerMessage.MessageType.Error;
                    break;
                case ScriptMessageEventArgs.MessageType.WarningMessage :
                    messageType = ScriptCompilerMessage.MessageType.Warning;
                    break;
                default :
                    throw new ArgumentOutOfRangeException();
            }

            this.consoleDatagridMessages.Add(
                new ScriptCompilerMessage(messageType, DateTime.Now, e.MessageText, e.ScriptName, e.LineNo, e.ColumnNo));
        }

        private void HandleScriptManagerHasCompileErrors(object sender, ValueEventArgs<bool> e)
        {
            // Only the root's header changes; the script items themselves carry no error state
            // here.
            this.scriptRoot.DisplayName = e.Value ? Localization.BN_Scripting_ScriptItemHeader_ErrorOccured : Localization.BN_Scripting_ScriptItemHeader_NoError;
        }

        private void HandleClearCompileMessages(object sender, ValueEventArgs<Script> e)
        {
            // Error markers are removed from every open editor before the console is emptied, so
            // markers and console entries are cleared together.
            foreach(var item in this.ScriptEditors)
            {
                item.Value.codeEditor.Document.IndicatorManager.Clear<ErrorIndicatorTagger, ErrorIndicatorTag>();
            }

            this.consoleDatagridMessages.Clear();
        }

        /// <summary>
        /// Joins the display strings of the command's key gestures with " - ", so gestures "Ctrl+N"
        /// and "Ctrl+Shift+N" give "Ctrl+N - Ctrl+Shift+N" between the two localized parts.
        /// Aggregate without a seed throws when the command has no KeyGesture, and the same holds
        /// for the three tooltips below.
        /// </summary>
        public string TooltipTextNewScript => Localization.BN_Scripting_ToolTip_NewScript
                                            + UiCommands.NewScript.InputGestures
                                                        .OfType<KeyGesture>()
                                                        .Select(ic => ic.DisplayString)
                                                        .Aggregate((a, b) => a + " - " + b)
                                            + Localization.BN_Scripting_ToolTip_NewScript2;

        public string TooltipTextImportScript => Localization.BN_Scripting_ToolTip_ImportScript
                                               + UiCommands.ImportScript.InputGestures
                                                           .OfType<KeyGesture>()
                                                           .Select(ic => ic.DisplayString)
                                                           .Aggregate((a, b) => a + " - " + b)
                                               + Localization.BN_Scripting_ToolTip_ImportScript2;

        public string TooltipTextExport => Localization.BN_Scripting_ToolTip_ExportScript
                                         + UiCommands.ExportScript.InputGestures
                                                     .OfType<KeyGesture>()
                                                     .Select(ic => ic.DisplayString)
                                                     .Aggregate((a, b) => a + " - " + b)
                                         + Localization.BN_Scripting_ToolTip_ExportScript2;

        public string TooltipTextCompileAndSave => Localization.BN_Scripting_ToolTip_CompileAndSave
                                                 + UiCommands.CompileScript.InputGestures
                                                             .OfType<KeyGesture>()
                                                             .Select(ic => ic.DisplayString)
                                                             .Aggregate((a, b) => a + " - " + b)
                                                 + Localization.BN_Scripting_ToolTip_CompileAndSave2;

        #region Private Methods

        private void ExecutedOpenScriptEditor(object sender, ExecutedRoutedEventArgs e)
        {
            if(e.Parameter is ScriptTreeScriptItem scriptItem)
            {
                this.OpenEditingWindow(scriptItem.Script);
            }
        }

        private void ExecutedDeleteScript(object sender, ExecutedRoutedEventArgs e)
        {
            if(e.Parameter is ScriptTreeScriptItem script)
            {
                // The dialog defaults to No, so only an explicit Yes removes the script. The
                // removal goes through the model by Id; the tree and the editor are cleaned up
                // only if the model then reports the removal through ScriptListChanged.
                if(MessageBox.Show(Window.GetWindow(this), Localization.BN_Scripting_DeleteScript_Message, Localization.BN_Scripting_DeleteScript_Caption, MessageBoxButton.YesNo, MessageBoxImage.Warning, MessageBoxResult.No, MessageBoxOptions.None)
                    == MessageBoxResult.Yes)
                {
                    this.scriptModel.Remove(script.Script.Id);
                }
            }
        }
        #endregion

        #region Private Fields

        private static string ScriptsHeader;
        private readonly Dictionary<Script, ScriptEditor> ScriptEditors = new Dictionary<Script, ScriptEditor>();
        private readonly ScriptModel scriptModel;
        private readonly ScriptManager scriptManager;
        private readonly ScriptTreeGenericItem scriptRoot;
        private readonly Dispatcher dispatcher;
        #endregion

        private void TreeViewItemMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if((sender as TreeViewItem)?.DataContext is ScriptTreeScriptItem item)
            {
                this.OpenEditingWindow(item.Script);
            }
        }

        private void ExecutedNewScript(object sender, ExecutedRoutedEventArgs e)
        {
            this.NewScriptCommand();
        }

        private void NewScriptCommand()
        {
            // Builds the template source in this order: the localized using section, extra using
            // lines, four blank lines, and a class deriving from ScriptBase with empty Start,
            // Step(float deltaTime) and Stop overrides.
            var code = Localization.BN_Scripting_NewScript_UsingSection;
            foreach(var nameSpace in this.scriptManager.ScriptingNamespaces)
            {
                // Namespaces whose name contains System, Torverex or SympholightCore anywhere (not
                // only as a prefix) are skipped. The regex is unanchored.
                if(!Regex.Match(nameSpace, @"(System|Torverex|SympholightCore)").Success)
                {
                    code = code + @"using " + nameSpace + @";" + Environment.NewLine;
                }
            }

            code = code + Environment.NewLine;
            code = code + Environment.NewLine;
            code = code + Environment.NewLine;
            code = code + Environment.NewLine;
            // DefaultName gives a class name that no current script uses, so a new template does
            // not clash with an existing class.
            code = code + @"public class " + this.DefaultName(Localization.BN_Scripting_NewScript_DefaultScriptClassName) + @" : SympholightBase.Shared.Runtime.ScriptBase
";
            code = code + @"{

";
            code = code + @"    public override void Start()
    {

    }


";
            code = code + @"    public override void Step(float deltaTime)
    {

    }


";
            code = code + @"    public override void Stop()
    {

    }

}
";

            // AddScript can return null, in which case no editor is opened.
            var newScript = this.scriptModel.AddScript(Guid.NewGuid(), code);
            if(newScript != null)
            {
                this.OpenEditingWindow(newScript);
            }
        }

        private void HandleCommandExport(object sender, ExecutedRoutedEventArgs e)
        {
            // Export needs both a selected script node and an open editor for it, matching
            // CanExecuteExportScript, because the text comes from the editor rather than from the
            // stored script.
            if(this.TreeView_ScriptsView.SelectedItem is ScriptTreeScriptItem selectedNode && this.ScriptEditors.TryGetValue(selectedNode.Script, out var scriptEditor))
            {
                var saveFileDialog = new Microsoft.Win32.SaveFileDialog
                {
                    DefaultExt = @".cs", Filter = @"(*.cs)|*.cs", FileName = selectedNode.Script.ClassName
                };
                if(saveFileDialog.ShowDialog().GetValueOrDefault())
                {
                    try
                    {
                        // The false argument overwrites an existing file instead of appending to
                        // it.
                        using(var writer = new StreamWriter(saveFileDialog.FileName, false))
                        {
                            // Writes the editor's current text, including unsaved edits, with
                            // Newline line terminators.
                            var src = scriptEditor.codeEditor.Document.CurrentSnapshot.GetText(LineTerminator.Newline);
                            writer.Write(src);
                            writer.Close();
                        }
                    }
                    catch(Exception)
                    {
                        MessageBox.Show(Localization.BN_Scripting_Export_Error);
                    }
                }
            }
        }

        private void CanExecuteExportScript(object sender, CanExecuteRoutedEventArgs e)
        {
            // CanExecute is only ever set to true, so when the condition fails it keeps its
            // default.
            if(this.TreeView_ScriptsView.SelectedItem is ScriptTreeScriptItem selectedNode && this.ScriptEditors.ContainsKey(selectedNode.Script))
            {
                e.CanExecute = true;
            }
        }

        private string DefaultName(string defaultBaseName)
        {
            // Counts upward from 0 and returns the first base name plus number that no script's
            // ClassName matches. With base "Script" and scripts Script0 and Script1 it returns
            // "Script2"; with only Script1 it returns "Script0".
            var index = 0;
            // The loop scans a copy of the model's scripts, taken once, rather than the live
            // collection.
            var scripts = new List<Script>();
            scripts.AddRange(this.scriptModel.Scripts);

            while(true)
            {
                var used = false;
                for(int j = 0; j < scripts.Count; j++)
                {
                    if(scripts[j].ClassName == defaultBaseName + index)
                    {
                        used = true;
                        break;
                    }
                }
                if(!used)
                {
                    break;
                }
                index++;
            }

            return defaultBaseName + index;
        }

        private void ExecutedImportScript(object sender, ExecutedRoutedEventArgs e)
        {
            var openFileDialog = new Microsoft.Win32.OpenFileDialog
            {
                DefaultExt = @".cs", Filter = @"(*.cs)|*.cs"
            };
            if(openFileDialog.ShowDialog() == true)
            {
                string editorCode;
                try
                {
                    using(var reader = new FileInfo(openFileDialog.FileName).OpenText())
                    {
                        editorCode = reader.ReadToEnd();
                    }
                }
                catch(Exception exception)
                {
                    MessageBox.Show(Application.Current.MainWindow, Localization.BN_Generic_ErrorReadFromFile + exception.Message, Localization.BN_Generic_Error, MessageBoxButton.OK, MessageBoxImage.Warning);
                    return;
                }

                var newScript = this.scriptModel.AddScript(Guid.NewGuid(), editorCode);
                if(newScript != null)
                {
                    this.OpenEditingWindow(newScript);
                }
            }
        }

        private void HandleCommandCompileAndSaveSource(object sender, ExecutedRoutedEventArgs e)
        {
            // Save source for all editors
            foreach(var editor in this.ScriptEditors)
            {
                // Each open editor's current text is copied into its script's EditedCode and
                // saved, and its modified flag is cleared. Scripts without an open editor are not
                // touched.
                editor.Key.EditedCode = editor.Value.codeEditor.Document.CurrentSnapshot.GetText(LineTerminator.Newline);
                editor.Key.Save();
                editor.Value.IsModified = false;
            }

            if(this.ScriptEditors.Count > 0)
            {
                // Compile is called once, with the script of the first entry in the dictionary's
                // enumeration, and only when at least one editor is open.
                this.scriptManager.Compile(this.ScriptEditors.First().Key, true);
            }
        }

        /// <summary>
        /// The default values of -1 mean that no marker is placed. Row and column are 1-based, and
        /// the marker needs both to be above zero and a non-null message.
        /// </summary>
        private void OpenEditingWindow(Script script, int editRow = -1, int editColumn = -1, string errorMessage = null)
        {
            var scriptEditor = this.GetOrCreateEditor(script);
            scriptEditor.Activate();

            // Old error markers are removed every time the editor is opened, so only the marker
            // for the current call remains.
            scriptEditor.codeEditor.Document.IndicatorManager.Clear<ErrorIndicatorTagger, ErrorIndicatorTag>();

            if(editRow > 0 && editColumn > 0 && errorMessage != null)
            {
                SetCompileErrorMessage(scriptEditor, editRow, editColumn, errorMessage);
            }
        }

        private ScriptEditor GetOrCreateEditor(Script script)
        {
            // Each script has at most one editor, so opening a script again reuses and activates
            // the existing tab.
            if(!this.ScriptEditors.TryGetValue(script, out var useThisEditor))
            {
                useThisEditor = new ScriptEditor(this.ScriptingDockSite, this.scriptManager, script, this.scriptModel);
                // An exception from Attach is caught and ignored, and the editor is still added to
                // the dictionary.
                try
                {
                    useThisEditor.Attach(this.MdiContainer);
                }
                catch(Exception)
                {
                }

                this.ScriptEditors.Add(script, useThisEditor);
            }

            return useThisEditor;
        }

        private static void SetCompileErrorMessage(ScriptEditor scriptEditor, int editRow, int editColumn, string errorMessage)
        {
            scriptEditor.codeEditor.ActiveView.Selection.StartPosition = new TextPosition(editRow - 1, editColumn - 1);

            scriptEditor.codeEditor.ActiveView.Selection.SelectToLineEnd();

            // The marker's tooltip content is the compiler message as plain text.
            var errorIndicator = new ErrorIndicatorTag { ContentProvider = new PlainTextContentProvider(errorMessage) };

            // Add indicator to line/column
            scriptEditor.codeEditor.Document.IndicatorManager.Add<ErrorIndicatorTagger, ErrorIndicatorTag>(scriptEditor.codeEditor.ActiveView.Selection.SnapshotRange, errorIndicator);

            scriptEditor.Focus();
        }

        private void CloseEditingWindow(Script script)
        {
            // Does nothing for a script that has no open editor. Otherwise the editor is closed,
            // then destroyed, then removed from the dictionary.
            if(this.ScriptEditors.TryGetValue(script, out var scriptEditor))
            {
                scriptEditor.Close();
                scriptEditor.Destroy();
                this.ScriptEditors.Remove(script);
            }
        }

        private void HandleScriptingWindowIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // This event also fires when the window is hidden, but the IsVisible check means a
            // template is added only when the window is shown and the model has no scripts.
            if(this.IsVisible && this.scriptModel.Scripts.Count == 0)
            {
                // Add template if there is no script and the script window is visible
                this.ExecutedNewScript(sender, null);
            }
        }

        private void HandleCompilerMessagesGridMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // A selected index outside the list, including -1 when nothing is selected, ends the
            // handler without doing anything.
            var idxItm = this.Grid_CompilerMessages.SelectedIndex;
            if(idxItm < 0 || idxItm >= this.consoleDatagridMessages.Count)
            {
                return;
            }

            // It may happen that the ObservableCollection is modified in between getting the current selection
            // and the execution of the rest of the handler, so we need to check for a null value
            var currentItem = this.consoleDatagridMessages[idxItm];
            if(currentItem == null)
            {
                return;
            }

            Script scriptToOpen = null;
            // Matches the message to the first script whose ClassName equals the message's
            // ScriptName. When no script matches, nothing opens, but the click is still marked
            // handled.
            foreach(var script in this.scriptModel.Scripts)
            {
                if(script.ClassName == currentItem.ScriptName)
                {
                    scriptToOpen = script;
                    break;
                }
            }
            if(scriptToOpen != null)
            {
                this.OpenEditingWindow(scriptToOpen, currentItem.LineNo, currentItem.ColumnNo, currentItem.MessageText);
            }

            e.Handled = true;
        }

        private void HandleCopyCompilerMessagesToClipboardButtonClicked(object sender, RoutedEventArgs e)
        {
            var clipboard = string.Empty;
            foreach(var message in this.consoleDatagridMessages)
            {
                // Produces one "timestamp - type - text" line per console message, in list order.
                clipboard = clipboard + message.Timestamp + " - " + message.MType + " - " + message.MessageText + Environment.NewLine;
            }
            // With no messages the string stays empty, and the clipboard is left unchanged.
            if(!string.IsNullOrWhiteSpace(clipboard))
            {
                Clipboard.SetText(clipboard);
            }
            e.Handled = true;
        }
    }
}
