/*
 * Hosts a docked C# editor for one script. The constructor loads the script's edited code, wires
 * change events, and starts a background worker that adds assembly references to a C# project
 * assembly so IntelliPrompt can resolve types. Edits mark the editor modified, which changes the
 * title and flags the script's owner dirty. The save and compile handlers read the editor text
 * back into the script with CRLF line endings. The background loader and the scripts-assembly
 * change handler share one lock, so their updates to the reference list and the name set never
 * interleave. Help lookup walks tokens backwards from the caret to build a keyword, and find and
 * replace share one search window that is dropped when it closes or when the editor is hidden.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Input;
using System.ComponentModel;
using System.Windows.Threading;
using ActiproSoftware.Text;
using ActiproSoftware.Text.Languages.CSharp.Implementation;
using ActiproSoftware.Text.Lexing;
using ActiproSoftware.Text.Utility;
using ActiproSoftware.Windows.Controls.Docking;
using ActiproSoftware.Windows.Controls.SyntaxEditor;
using ActiproSoftware.Windows.Controls.SyntaxEditor.IntelliPrompt.Implementation;
using ActiproSoftware.Windows.Controls.SyntaxEditor.Primitives;
using ActiproSoftware.Windows.Themes;
using Torverex.Base;
using Torverex.Contracts.Internal.Scripting;
using SympholightCore.Scripting.Management;
using SympholightCore.Scripting.Model;
using ActiproSoftware.Text.Languages.DotNet;
using ActiproSoftware.Text.Languages.DotNet.Reflection;
using log4net;
using Sympholight;
using MessageBoxThemed = Sympholight.MessageBoxThemed;

namespace MelleVio
{
    [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling", Justification = "GUI Classes contain a lot of logic")]
    public partial class ScriptEditor
    {
        #region Logging

        /// <summary>
        /// Shared logger, written to only when an additional scripting assembly fails to load in
        /// the background loader.
        /// </summary>
        private static readonly ILog _logger = LogManager.GetLogger("Sympholight");

        #endregion

        /// <summary>
        /// Hidden Windows Forms form that serves only as the parent control Help.ShowHelp requires;
        /// this code never shows it.
        /// </summary>
        private static readonly System.Windows.Forms.Form _formDummyHost = new System.Windows.Forms.Form();

        /// <summary>
        /// Lock shared by DotNetProjectAssemblyReferenceLoader and
        /// HandleShowScriptsAssemblyChanged, which both change document's references,
        /// referencedAssemblyNames and generatedScriptingAssemblyRef.
        /// </summary>
        private readonly object syncDotNetProjectAssemblyReferenceLoader = new object();

        private readonly ScriptManager scriptManager;
        private readonly ScriptModel scriptModel;

        /// <summary>
        /// C# project assembly registered with the syntax language; assemblies added to its
        /// references become visible to completion and quick info.
        /// </summary>
        private readonly IProjectAssembly document;

        /// <summary>
        /// Dispatcher of the constructing thread, used to marshal script change notifications back
        /// to it.
        /// </summary>
        private readonly Dispatcher dispatcher;

        private readonly MainWindow mainWindow;

        /// <summary>
        /// The default collection of assemblies whose types are always referenced in the scripts.
        /// </summary>
        private IList<Assembly> referenzedAssemblies;

        /// <summary>
        /// Simple names, not full names, of assemblies already added to document; checked before
        /// adding so a name is not referenced twice.
        /// </summary>
        private HashSet<string> referencedAssemblyNames = new HashSet<string>();
        private bool isModified;
        private string className;
        private SearchAndReplaceWindow searchAndReplaceWindow;
        /// <summary>
        /// Reference created for scriptModel.ShowScriptsAssembly, kept so it can be removed from
        /// document when that assembly is replaced.
        /// </summary>
        private IProjectAssemblyReference generatedScriptingAssemblyRef;

        /// <summary>
        /// Displays the underlying source code of the <paramref name="script"/> provided.
        /// </summary>
        /// <param name="dockSite">The dock site provided by the containing frame.</param>
        /// <param name="scriptManager">The script manager.</param>
        /// <param name="script">The script object.</param>
        /// <param name="scriptModel">The script model.</param>
        public ScriptEditor(DockSite dockSite, ScriptManager scriptManager, Script script, ScriptModel scriptModel) : base(dockSite)
        {
            // Captured first so that OnScriptCodeChanged can later tell whether it runs on this
            // thread.
            dispatcher = Dispatcher.CurrentDispatcher;
            
            this.scriptManager = scriptManager;
            this.scriptModel = scriptModel;
            this.Script = script;

            // The title is built from this cached name; UpdateClassName refreshes it when the
            // script code changes.
            className = script.ClassName;

            InitializeComponent();

            script.CodeChanged += OnScriptCodeChanged;
            this.codeEditor.Document.SetText(this.Script.EditedCode);
            // Saved code is compared with edited code, so edits left unsaved earlier show as
            // modified at once. The text-changed handler is subscribed only below, so the SetText
            // above does not set the flag itself.
            this.IsModified = this.Script.Code != this.Script.EditedCode;
            
            this.scriptModel.ShowScriptsAssemblyChanged += this.HandleShowScriptsAssemblyChanged;
            this.codeEditor.DocumentTextChanged += this.HandleCodeEditorDocumentTextChanged;

            CanClose = false;

            // Created before the worker starts because the loader adds its references to this
            // project assembly.
            document = new CSharpProjectAssembly("DynamicCode");
            this.mainWindow = Application.Current.MainWindow as MainWindow;
            this.mainWindow?.Frontend.UpdateThemeColors();
            // Reference loading runs on a background worker, so the editor opens without waiting
            // for the reflection-only loads.
            var backgroundWorker = new BackgroundWorker();
            backgroundWorker.DoWork += DotNetProjectAssemblyReferenceLoader;
            backgroundWorker.RunWorkerAsync();

            var language = new CSharpSyntaxLanguage();
            // Registering the project assembly links the language's type resolution to the
            // references the loader adds.
            language.RegisterProjectAssembly(this.document);
            this.codeEditor.Document.Language = language;
            
            ((IServiceLocator)this.codeEditor.Document.Language).RegisterService<ActiproSoftware.Windows.Controls.SyntaxEditor.IntelliPrompt.Implementation.IndicatorQuickInfoProvider>(new IndicatorQuickInfoProvider());

            // Hooks the auto-complete command so OnRequestIntellisensePromptAutoCompleteExecuted
            // also runs when it executes.
            this.AddCommandBindings();
        }

        #region Public Properties

        /// <summary>
        /// Gets the script.
        /// </summary>
        /// <value>The script.</value>
        public Script Script { get; }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is modified.
        /// </summary>
        /// <value><c>true</c> if this instance is modified; otherwise, <c>false</c>.</value>
        public bool IsModified
        {
            get
            {
                return isModified;
            }
            // Setting true appends "* (modified)" to the title and marks the script's owner dirty.
            // Setting false only restores the plain title and leaves the owner's flag as it is.
            // Assigning the current value again reapplies the title, and UpdateClassName relies on
            // that.
            set
            {
                isModified = value;
                if (value)
                {
                    this.Title = this.className + "* (modified)";
                    this.Script.Owner.IsDirty = true;
                }
                else
                {
                    this.Title = this.className;
                }
            }
        }

        public string TooltipTextCompile
        {
            get
            {
                // Puts the label first, then the display string of each KeyGesture on the command,
                // each followed by a newline; with gestures A and B the text is label, A, B on
                // separate lines. Aggregate without a seed throws InvalidOperationException if the
                // command has no key gestures.
                return "Compile *AND* Save" + "\n" +
                       UiCommands.CompileAndSaveScript.InputGestures.OfType<KeyGesture>().Select(a => a.DisplayString).Aggregate((a, b) => a + "\n" + b) +
                       "\n";
            }
        }

        public string TooltipTextIncreaseFont
        {
            get
            {
                // Built the same way as TooltipTextCompile, from the IncreaseFont gestures.
                return "Increase Font\n" +
                       UiCommands.IncreaseFont.InputGestures.OfType<KeyGesture>().Select(a => a.DisplayString).Aggregate((a, b) => a + "\n" + b) +
                       "\n";
            }
        }

        public string TooltipTextDecreaseFont
        {
            get
            {
                // Built the same way as TooltipTextCompile, from the DecreaseFont gestures.
                return "Decrease Font\n" +
                       UiCommands.DecreaseFont.InputGestures.OfType<KeyGesture>().Select(a => a.DisplayString).Aggregate((a, b) => a + "\n" + b) +
                       "\n";
            }
        }

        public string TooltipTextCut
        {
            get
            {
                // Same pattern for the standard Cut command; it also throws if Cut has no key
                // gesture.
                return "Cut\n" +
                       ApplicationCommands.Cut.InputGestures.OfType<KeyGesture>().Select(a => a.DisplayString).Aggregate((a, b) => a + "\n" + b) +
                       "\n";
            }
        }

        public string TooltipTextCopy
        {
            get
            {
                // Same pattern for the standard Copy command.
                return "Copy\n" +
                       ApplicationCommands.Copy.InputGestures.OfType<KeyGesture>().Select(a => a.DisplayString).Aggregate((a, b) => a + "\n" + b) +
                       "\n";
            }
        }

        public string TooltipTextPaste
        {
            get
            {
                // Same pattern for the standard Paste command.
                return "Paste\n" +
                       ApplicationCommands.Paste.InputGestures.OfType<KeyGesture>().Select(a => a.DisplayString).Aggregate((a, b) => a + "\n" + b) +
                       "\n";
            }
        }

        public string TooltipTextUndo
        {
            get
            {
                // Same pattern for the standard Undo command.
                return "Undo\n" +
                       ApplicationCommands.Undo.InputGestures.OfType<KeyGesture>().Select(a => a.DisplayString).Aggregate((a, b) => a + "\n" + b) +
                       "\n";
            }
        }

        public string TooltipTextRedo
        {
            get
            {
                // Same pattern for the standard Redo command.
                return "Redo\n" +
                       ApplicationCommands.Redo.InputGestures.OfType<KeyGesture>().Select(a => a.DisplayString).Aggregate((a, b) => a + "\n" + b) +
                       "\n";
            }
        }

        public string TooltipTextSearch
        {
            get
            {
                // Same pattern for the standard Find command.
                return "Find\n" +
                       ApplicationCommands.Find.InputGestures.OfType<KeyGesture>().Select(a => a.DisplayString).Aggregate((a, b) => a + "\n" + b) +
                       "\n";
            }
        }


        public string TooltipTextReplace
        {
            get
            {
                // Same pattern for the standard Replace command.
                return "Replace\n" +
                       ApplicationCommands.Replace.InputGestures.OfType<KeyGesture>().Select(a => a.DisplayString).Aggregate((a, b) => a + "\n" + b) +
                       "\n";
            }
        }

        #endregion

        #region Static Helpers

        /// <summary>
        /// Checks for the help file in the directory of the executing assembly and opens it at the
        /// keyword index entry for keyword. A missing file produces an information message naming
        /// displayName. Any exception from ShowHelp produces a generic error message instead.
        /// </summary>
        public static void OpenHelp(string displayName, string fileName, string keyword)
        {
            var s = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            // GetDirectoryName returns null for a root path; in that case the method shows nothing
            // and returns.
            if (s == null)
                return;

            if (new FileInfo(Path.Combine(s, fileName)).Exists)
            {
                try
                {
                    System.Windows.Forms.Help.ShowHelp(_formDummyHost, fileName, System.Windows.Forms.HelpNavigator.KeywordIndex, keyword);
                }
                catch
                {
                    MessageBoxThemed.MessageBox.Show("Failed to open help window",
                        Sympholight.Properties.Resources.SympholightName, MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
            else
            {
                MessageBoxThemed.MessageBox.Show("The " + displayName + " could not be found.",
                    Sympholight.Properties.Resources.SympholightName, MessageBoxButton.OK, MessageBoxImage.Information);
            }
        }

        #endregion

        #region Methods

        internal void SaveScript()
        {
            // Editor text is exported with CRLF line endings and then persisted. The modified flag
            // is cleared only after Save returns, so an exception from Save leaves the editor
            // marked modified.
            this.Script.EditedCode = this.codeEditor.Document.CurrentSnapshot.GetText(LineTerminator.CarriageReturnNewline);
            this.Script.Save();
            IsModified = false;
        }

        #region Event Handling

        #region Script Items Handler

        /// <summary>
        /// Swaps the reference for the model's scripts assembly: it removes the previous reference
        /// and its name from the set, then adds the new assembly. It holds the loader's lock, so it
        /// cannot run in the middle of the initial reference setup.
        /// </summary>
        private void HandleShowScriptsAssemblyChanged(object sender, EventArgs e)
        {
            lock (syncDotNetProjectAssemblyReferenceLoader)
            {
                // With no assembly in the model, it returns before removing anything, so an
                // existing reference stays in place.
                if (scriptModel == null || scriptModel.ShowScriptsAssembly == null || document == null)
                    return;

                if (generatedScriptingAssemblyRef != null)
                {
                    document.AssemblyReferences.Remove(generatedScriptingAssemblyRef);
                    if (this.referencedAssemblyNames.Contains(generatedScriptingAssemblyRef.AssemblyName.Name))
                    {
                        this.referencedAssemblyNames.Remove(generatedScriptingAssemblyRef.AssemblyName.Name);
                    }
                }
                try
                {
                    // An exception from Add is ignored, which leaves document without a
                    // scripts-assembly reference until the next change.
                    generatedScriptingAssemblyRef = document.AssemblyReferences.Add(scriptModel.ShowScriptsAssembly);
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// Runs on the worker thread. It builds the additional assembly list once per instance and
        /// caches it in referenzedAssemblies. Then it adds the scripts assembly if no reference
        /// exists yet, followed by the fixed IntelliSense assemblies, the additional assemblies and
        /// the script manager's generated assembly.
        /// </summary>
        private void DotNetProjectAssemblyReferenceLoader(object sender, DoWorkEventArgs e)
        {
           lock (syncDotNetProjectAssemblyReferenceLoader)
            {
                if (referenzedAssemblies == null)
                {
                    var referencedAssemblies = new List<Assembly>();
                    // Names come from the provider registered in the IoC container. Each name is
                    // loaded reflection-only, so its types can be inspected but its code cannot
                    // run.
                    var hexagonScriptingAssemblyNames = IoC.Get<IAdditionalScriptingAssembliesCollectionProvider>().ReferencedAssemblyNames;
                    foreach (string hexagonScriptingAssemblyName in hexagonScriptingAssemblyNames)
                    {
                        try
                        {
                            Assembly assembly = Assembly.ReflectionOnlyLoad(hexagonScriptingAssemblyName);

                            if (assembly != null)
                            {
                                referencedAssemblies.Add(assembly);
                            }
                        }
                        catch (Exception ex)
                        {
                            // A name that fails to load is logged and skipped, and the remaining
                            // names still load.
                            _logger.Error(ex.Message);
                        }
                    }

                    // Assigned after the loop, so the list is cached only if building it finished
                    // without an exception escaping.
                    this.referenzedAssemblies = referencedAssemblies;
                }

                // Skipped when HandleShowScriptsAssemblyChanged already added the reference before
                // this lock was taken.
                if (generatedScriptingAssemblyRef == null && this.scriptModel.ShowScriptsAssembly != null)
                {
                    generatedScriptingAssemblyRef = this.document.AssemblyReferences.Add(this.scriptModel.ShowScriptsAssembly);
                }

                // necessary for intellisense
                Assembly[] assemblies =
                    {
                        Assembly.GetAssembly(typeof(Torverex.Scripting.Compatibility.HdrIntensity)),
                        Assembly.GetAssembly(typeof(Torverex.MelleVio.Api.torverex)),
                        Assembly.GetAssembly(typeof(Torverex.Contracts.Content.ISequence)),
                        Assembly.GetAssembly(typeof(System.Guid)),
                        Assembly.GetAssembly(typeof(Newtonsoft.Json.Linq.JObject))
                    };
                foreach (var assembly in assemblies)
                {
                    // Assemblies are compared by simple name, so two versions of one assembly
                    // count as the same entry and only the first is added.
                    var assemblyName = new AssemblyName(assembly.FullName);

                    if (!this.referencedAssemblyNames.Contains(assemblyName.Name))
                    {
                        this.document.AssemblyReferences.Add(assembly);
                        this.referencedAssemblyNames.Add(assemblyName.Name);
                    }
                }

                // add referenced asemblies for intellisense
                foreach (Assembly assembly in referenzedAssemblies)
                {
                    // Same simple-name check as above, so an additional assembly that repeats a
                    // fixed one is not added again.
                    var assemblyName = new AssemblyName(assembly.FullName);

                    if (this.referencedAssemblyNames.Contains(assemblyName.Name) == false)
                    {
                        this.document.AssemblyReferences.Add(assembly);
                        this.referencedAssemblyNames.Add(assemblyName.Name);
                    }
                }

                // Added without the name check used above; its name is then recorded so later
                // checks see it.
                if (scriptManager.GeneratedScriptingAssembly != null)
                {
                    this.document.AssemblyReferences.Add(scriptManager.GeneratedScriptingAssembly);
                    this.referencedAssemblyNames.Add(new AssemblyName(scriptManager.GeneratedScriptingAssembly.FullName).Name);
                }
            }
        }

        /// <summary>
        /// Called if the underlying script object was modified.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The event arguments.</param>
        private void OnScriptCodeChanged(object sender, EventArgs e)
        {
            // CheckAccess is true only on the thread that built the editor. Otherwise Invoke
            // blocks the raising thread until UpdateClassName has finished on that thread.
            if (dispatcher.CheckAccess())
            {
                this.UpdateClassName();
            }
            else
            {
                // not the thread that created us
                this.dispatcher.Invoke((Action)this.UpdateClassName);
            }
        }

        /// <summary>
        /// Updates the internal class name value and refreshes the title through <see cref="IsModified"/>.
        /// </summary>
        private void UpdateClassName()
        {
            this.className = this.Script.ClassName;
            // Assigning the flag to itself reruns the setter so the title picks up the new
            // className; when the flag is true, this also marks the owner dirty again.
            this.IsModified = this.isModified;
        }

        #endregion

        private void HandleCodeEditorDocumentTextChanged(object sender, EditorSnapshotChangedEventArgs args)
        {
            // Every text change marks the editor modified, including an undo back to the saved
            // text.
            this.IsModified = true;
        }

        #endregion

        #region SearchAndReplace

        /// <summary>
        /// Adds the handler as an extra Executed subscriber to the auto-complete binding found on
        /// the code editor. The binding on ScriptEditor itself catches the command when it is
        /// raised outside the editor.
        /// </summary>
        private void AddCommandBindings()
        {
            // mimic the editor commands with additional event handler
            for (var index = this.codeEditor.CommandBindings.Count - 1; index > 0; index--)
            {
                var commandBinding = this.codeEditor.CommandBindings[index];

                if (commandBinding.Command == EditorCommands.RequestIntelliPromptAutoComplete)
                {
                    commandBinding.Executed += this.OnRequestIntellisensePromptAutoCompleteExecuted;
                }
            }

            this.CommandBindings.Add(
                new CommandBinding(EditorCommands.RequestIntelliPromptAutoComplete, this.OnRequestIntellisensePromptAutoCompleteExecuted));
        }

        /// <summary>
        /// If the command reached a ScriptEditor's own binding, that editor is used as the target;
        /// otherwise this one is.
        /// </summary>
        private void OnRequestIntellisensePromptAutoCompleteExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            if (sender is ScriptEditor)
            {
                ((ScriptEditor)sender).SetFocusToActiveView();
            }
            else
            {
                this.SetFocusToActiveView();
            }
        }

        private void SetFocusToActiveView()
        {
            this.codeEditor.GetView(EditorViewPlacement.TopLeft);
        }

        private void HandleCodeEditorGotFocus(object sender, RoutedEventArgs e)
        {
            // Leaves GotFocus unhandled so it keeps routing to other listeners.
            e.Handled = false;
        }

        private void HandleSearchWindowClosed(object sender, EventArgs e)
        {
            // Unsubscribing and clearing the field makes the next find or replace create a fresh
            // window; focus then returns to this editor.
            this.searchAndReplaceWindow.Closed -= this.HandleSearchWindowClosed;
            this.searchAndReplaceWindow = null;
            this.Focus();
        }

        /// <summary>
        /// Reuses an open search window and switches it to standard mode. Otherwise it creates one
        /// centered on the main window, with the main window's theme, and subscribes to Closed so
        /// the field is cleared later.
        /// </summary>
        private void HandleApplicationCommandFind(object sender, ExecutedRoutedEventArgs e)
        {
            if (this.searchAndReplaceWindow != null)
            {
                this.searchAndReplaceWindow.Search.Mode = EditorSearchMode.Standard;
                this.searchAndReplaceWindow.DocumentName = Sympholight.Properties.Resources.SympholightName + "  -  Help";
                this.searchAndReplaceWindow.Activate();
            }
            else
            {
                this.searchAndReplaceWindow = new SearchAndReplaceWindow(this.codeEditor, EditorSearchMode.Standard)
                                               {
                                                   Owner = Application.Current.MainWindow,
                                                   DocumentName = Sympholight.Properties.Resources.SympholightName + "  -  Help"
                                               };

                // Overrides the Owner set in the initializer with the main window reference
                // captured in the constructor.
                this.searchAndReplaceWindow.Owner = this.mainWindow;
                this.searchAndReplaceWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                ThemeManager.SetTheme(this.searchAndReplaceWindow, ThemeManager.GetTheme(Application.Current.MainWindow));
                this.searchAndReplaceWindow.Closed += this.HandleSearchWindowClosed;
                this.searchAndReplaceWindow.Show();
            }
        }

        /// <summary>
        /// Starts the reader at the last selected character when text is selected, otherwise at the
        /// selection start. It walks tokens backwards to build a keyword and opens the
        /// documentation at that keyword. The selected text is used only when the walk produces a
        /// blank keyword.
        /// </summary>
        private void HandleApplicationCommandHelp(object sender, ExecutedRoutedEventArgs e)
        {
            var r = this.codeEditor.ActiveView.GetReader();
            r.Offset = this.codeEditor.ActiveView.Selection.Length > 0 ? this.codeEditor.ActiveView.Selection.LastOffset - 1 : this.codeEditor.ActiveView.Selection.FirstOffset;
            var selectedText = this.codeEditor.ActiveView.SelectedText;
            
            var keyword = string.Empty;
            var i = 0;
            // The allowed list leaves out MemberAccess, so the walk returns at once when the caret
            // token is a period and keyword stays empty.
            WalkBackwards(r, new[] { LangIdKey.Identifier, LangIdKey.Keyword, LangIdKey.TypeModifier }, ref keyword, ref i);
            OpenHelp("Documentation", "CoreDocumentation.chm", string.IsNullOrWhiteSpace(keyword) ? selectedText : keyword);

            this.Focus();
        }

        private void HandleScriptCommandCutCode(object sender, ExecutedRoutedEventArgs e)
        {
            this.codeEditor.ActiveView.CutToClipboard();
            this.Focus();
        }

        private void HandleScriptCommandCopyCode(object sender, ExecutedRoutedEventArgs e)
        {
            this.codeEditor.ActiveView.CopyToClipboard();
            this.Focus();
        }

        private void HandleScriptCommandPasteCode(object sender, ExecutedRoutedEventArgs e)
        {
            this.codeEditor.ActiveView.PasteFromClipboard();
            this.Focus();
        }

        /// <summary>
        /// Recursively prepends each token's text to keyword while moving to earlier tokens.
        /// walkedBackward counts the tokens visited across the whole recursion and limits how far
        /// back it goes. The walk stops at a null token, at a token id outside the allowed list, or
        /// when the reader cannot move back.
        /// </summary>
        private static void WalkBackwards(ITextSnapshotReader r, int[] language, ref string keyword, ref int walkedBackward)
        {
            // Incremented before any check, so even a rejected token counts as a visited step.
            ++walkedBackward;

            var ido = r.Token;

            if (ido == null)
                return;

            if (Contains(ido.Id, language) == false)
                return;

            switch (ido.Id)
            {
                case LangIdKey.Identifier:
                case LangIdKey.TypeModifier:
                    {
                        // Stops once more than nine tokens have been visited; the text gathered so
                        // far is kept.
                        if (walkedBackward > 9) // .NeT method calls are long, so identifiers are meaningless beyond that
                            break;

                        // The walk is moving backwards, so prepending keeps the collected text in
                        // source order.
                        keyword = r.TokenText + keyword;

                        if (r.GoToPreviousToken() == false)
                            break;

                        WalkBackwards(r, new[] { LangIdKey.Identifier, LangIdKey.Keyword, LangIdKey.TypeModifier, LangIdKey.MemberAccess }, ref keyword, ref walkedBackward);

                        break;
                    }
                case LangIdKey.MemberAccess:
                    {
                        // A period that is the second visited token ends the walk. For example,
                        // with the caret on WriteLine in Console.WriteLine, the walk collects
                        // WriteLine, then meets the period at step 2 and stops, so the keyword is
                        // just WriteLine.
                        if (walkedBackward <= 2) //for Namespace.Class.Method call
                            break;
                        if (walkedBackward >= 8) // .NeT method calls are long, so identifiers are meaningless beyond that
                            break;

                        // we found a period, so we want .Class.Method or .Method
                        if (keyword.Contains(@"("))
                            break;

                        // A period is prepended only after some identifier text has been gathered,
                        // so the keyword never starts with a bare period.
                        if(string.IsNullOrEmpty(keyword) == false)
                            keyword = r.TokenText + keyword;

                        if (r.GoToPreviousToken() == false)
                            break;

                        // and may want to walk to the Namespace or just to the Class
                        WalkBackwards(r, new[] { LangIdKey.Identifier, LangIdKey.Keyword, LangIdKey.TypeModifier}, ref keyword, ref walkedBackward);

                        break;
                    }
                case LangIdKey.ParenthesisOpen:
                    {
                        if (walkedBackward <= 2) // for Class..( walkedBackward
                            break;
                        if (walkedBackward >= 9)
                            break;

                        keyword = r.TokenText + keyword;

                        if (r.GoToPreviousToken() == false)
                            break;

                        WalkBackwards(r, new[] { LangIdKey.Identifier, LangIdKey.Keyword, LangIdKey.TypeModifier, LangIdKey.MemberAccess }, ref keyword, ref walkedBackward);

                        break;
                    }
                    // Any allowed id without its own case, such as a Keyword token, lands here and
                    // discards everything collected so far, so the caller falls back to the
                    // selected text.
                    default:
                    {
                        keyword = string.Empty;
                        break;
                    }
            }
        }

        /// <summary>
        /// Linear search; the id lists passed in this file have at most four entries.
        /// </summary>
        private static bool Contains(int t, int[] ts)
        {
            foreach (var id in ts)
            {
                if (t == id)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Same as HandleApplicationCommandFind, but opens or switches the shared window in Replace
        /// mode.
        /// </summary>
        private void HandleApplicationCommandReplace(object sender, ExecutedRoutedEventArgs e)
        {
            if (this.searchAndReplaceWindow != null)
            {
                this.searchAndReplaceWindow.Search.Mode = EditorSearchMode.Replace;
                this.searchAndReplaceWindow.DocumentName = Sympholight.Properties.Resources.SympholightName + "  -  Help";
                this.searchAndReplaceWindow.Activate();
            }
            else
            {
                this.searchAndReplaceWindow = new SearchAndReplaceWindow(this.codeEditor, EditorSearchMode.Replace)
                                               {
                                                   Owner = Application.Current.MainWindow,
                                                   DocumentName = Sympholight.Properties.Resources.SympholightName + "  -  Help"
                                               };

                this.searchAndReplaceWindow.Owner = this.mainWindow;
                this.searchAndReplaceWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                ThemeManager.SetTheme(this.searchAndReplaceWindow, ThemeManager.GetTheme(Application.Current.MainWindow));
                this.searchAndReplaceWindow.Closed += this.HandleSearchWindowClosed;
                this.searchAndReplaceWindow.Show();
            }
        }

        #endregion

        #region HandleCommandIncrease/Decrease Font

        private void HandleCommandIncreaseFont(object sender, ExecutedRoutedEventArgs e)
        {
            // Grows in half-point steps only while the size is below 41; from 40.5 one step gives
            // 41, and no further step follows.
            if (this.codeEditor.FontSize < 41)
            {
                this.codeEditor.FontSize += 0.5d;
            }
            this.codeEditor.Focus();
        }

        private void HandleCommandDecreaseFont(object sender, ExecutedRoutedEventArgs e)
        {
            // Shrinks in half-point steps only while the size is above 1; from 1.5 one step gives
            // 1.0, and the next request does nothing.
            if (this.codeEditor.FontSize > 1)
            {
                this.codeEditor.FontSize -= 0.5d;
            }
            this.Focus();
        }

        #endregion

        #region HandleCompile/CompileSave
        /// <summary>
        /// Copies the editor text into EditedCode and compiles through the script manager. It does
        /// not touch IsModified, so the title still shows modified afterwards.
        /// </summary>
        private void HandleCommandCompileSource(object sender, ExecutedRoutedEventArgs e)
        {
            this.Script.EditedCode = this.codeEditor.Document.CurrentSnapshot.GetText(LineTerminator.CarriageReturnNewline);
            this.scriptManager.Compile(this.Script, true);
            
            this.Focus();
        }

        /// <summary>
        /// Differs from HandleCommandCompileSource only in clearing IsModified once Compile
        /// returns.
        /// </summary>
        private void HandleCommandCompileAndSaveSource(object sender, ExecutedRoutedEventArgs e)
        {
            this.Script.EditedCode = this.codeEditor.Document.CurrentSnapshot.GetText(LineTerminator.CarriageReturnNewline);
            this.scriptManager.Compile(this.Script, true);
            IsModified = false;

            this.Focus();
        }
        #endregion
        #endregion

        #region Window Event Handling

        /// <summary>
        /// When the editor becomes hidden, the search window is closed. Unsubscribing first stops
        /// HandleSearchWindowClosed from running and moving focus back to the hidden editor.
        /// </summary>
        private void OnIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if ((bool)e.NewValue == false)
            {
                if (this.searchAndReplaceWindow != null)
                {
                    this.searchAndReplaceWindow.Closed -= this.HandleSearchWindowClosed;
                    this.searchAndReplaceWindow.Close();
                    this.searchAndReplaceWindow = null;
                }
            }
        }

        #endregion        

        private void HandleOnTextInput(object sender, TextCompositionEventArgs e)
        {
        }

        /// <summary>
        /// Every document edit clears all error indicators, so the marks from the last compile
        /// disappear as soon as the text changes.
        /// </summary>
        private void HandleOnDocumentTextChanged(object sender, EditorSnapshotChangedEventArgs e)
        {
            this.codeEditor.Document.IndicatorManager.Clear<ErrorIndicatorTagger, ErrorIndicatorTag>();
        }
    }
}
