namespace MelleVio
{
    using System.Windows;
    using System.Windows.Input;
    using ActiproSoftware.Text.Searching;
    using ActiproSoftware.Windows.Controls.Ribbon;
    using ActiproSoftware.Windows.Controls.SyntaxEditor;
    using ActiproSoftware.Windows.Controls.SyntaxEditor.Primitives;

    /// <summary>
    /// Interaction logic for SearchAndReplaceWindow.xaml.
    /// </summary>
    public partial class SearchAndReplaceWindow : RibbonWindow
    {
        /// <summary>
        /// The search view of the window (its mode: search or replace).
        /// </summary>
        public EditorSearchView Search => this.editorSearchView;

        public SearchAndReplaceWindow(SyntaxEditor editor, EditorSearchMode searchMode)
        {
            this.InitializeComponent();
            this.editorSearchView.SyntaxEditor = editor;
            this.editorSearchView.Mode = searchMode;
        }

        /// <summary>
        /// The editor's current selection becomes the initial search text, so selecting a word and
        /// opening the dialog searches for it.
        /// </summary>
        private void HandleSearchAndReplaceWindowOnLoaded(object sender, RoutedEventArgs e)
        {
            // Set initial focus to the Find What TextBox.
            // This allows the default keyboard accelerator to work appropriately.
            this.editorSearchView.FocusFindWhatTextBox();
            ((ISearchOptions)this.editorSearchView.SearchOptions).FindText = this.editorSearchView.SyntaxEditor.ActiveView.SelectedText;
        }

        /// <summary>
        /// Bound to CloseWindow in XAML, so Escape closes the dialog.
        /// </summary>
        private void HandleCommandBindingOnExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            this.Close();
        }
    }
}
