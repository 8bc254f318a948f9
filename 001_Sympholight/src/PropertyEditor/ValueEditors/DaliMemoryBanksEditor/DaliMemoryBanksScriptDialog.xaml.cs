/*
 * A WPF dialog that shows a DALi memory-bank script as XML text, lets the user edit it unless
 * opened read-only, and on OK checks it with DaliMemoryBanksScriptEnDeCoder.ScriptToMemoryBanks.
 * If the check fails, the user decides whether to keep the text anyway. The accepted text is read
 * from MemoryBanksScript once the dialog closes with DialogResult true.
 */
using System.Windows;
using Torverex.Dali;

namespace Sympholight.PropertyEditor.ValueEditors.DaliMemoryBanksEditor
{
    /// <summary>
    /// Interaction logic for DaliMemoryBanksScriptDialog.xaml
    /// </summary>
    public partial class DaliMemoryBanksScriptDialog : Window
    {
        private string _memoryBanksScript; // MemoryBanksScript as XML
        private readonly bool _isReadOnly;

        /// <summary>
        /// Initializes a new Script dialog used for editing DALi memory bank settings.
        /// </summary>
        public DaliMemoryBanksScriptDialog(string memoryBanksScript, bool isReadOnly)
        {
            MemoryBanksScript = memoryBanksScript;
            _isReadOnly = isReadOnly;
            InitializeComponent();

            // The text box exists only after InitializeComponent, so it is filled here.
            MemoryBanksScriptTextBox.Text = MemoryBanksScript;
            MemoryBanksScriptTextBox.IsReadOnly = isReadOnly;
        }

        public string MemoryBanksScript
        {
            get { return _memoryBanksScript; }
            private set { _memoryBanksScript = value; }
        }

        public bool IsScriptReadOnly
        {
            get { return _isReadOnly; }
        }

        #region Event-Handler

        private void DaliMemoryBanksScriptDialog_OnClosing(object sender, System.ComponentModel.CancelEventArgs e)
        {
        }

        private void OkButton_OnClick(object sender, RoutedEventArgs e)
        {
            // Check if Text is valid XML and a valid MemoryBankScript
            System.Collections.Generic.Dictionary<byte, System.Collections.Generic.Dictionary<byte, byte>> mbs;
            // Only the success flag is used; the decoded banks in mbs are discarded.
            if (!DaliMemoryBanksScriptEnDeCoder.ScriptToMemoryBanks(MemoryBanksScriptTextBox.Text, out mbs))
            {
                // Yes keeps the unparseable text; No returns, leaving the dialog open with
                // MemoryBanksScript unchanged.
                MessageBoxResult r = MessageBox.Show(Strings.DaliMemoryBanksScriptCorruptMessage, Strings.Warning, MessageBoxButton.YesNo);
                if (r == MessageBoxResult.No)
                    return;
            }

            // The property changes only here, so closing any other way leaves it at the
            // constructor's value.
            MemoryBanksScript = MemoryBanksScriptTextBox.Text;
            DialogResult = true;
            Close();
        }

        private void InsertSnippetButton_OnClick(object sender, RoutedEventArgs e)
        {
            // Inserts the snippet at the current caret of the textbox
            string snippet =
@"<DaliMemoryBanks>
  <MemoryBank Bank=""9"">
    <Assignment Location = ""0"" Value=""10"" />
    <Assignment Location = ""1"" Value=""0"" />
    <Assignment Location = ""2"" Value=""4"" />
    <Assignment Location = ""3"" Value=""0"" />
... add more configuration here ...
  </MemoryBank>
  <MemoryBank Bank=""16"">
    <Assignment Location = ""0"" Value=""0"" />
    <Assignment Location = ""1"" Value=""0"" />
    <Assignment Location = ""2"" Value=""1"" />
    <Assignment Location = ""3"" Value=""17"" />
    <Assignment Location = ""4"" Value=""0"" />
  </MemoryBank>
</DaliMemoryBanks>";
            // CaretIndex always lies between 0 and the text length, so Insert accepts it; an empty
            // box simply receives the whole snippet.
            int i = MemoryBanksScriptTextBox.CaretIndex;
            MemoryBanksScriptTextBox.Text = MemoryBanksScriptTextBox.Text.Insert(i, snippet);
        }
        #endregion
    }
}
