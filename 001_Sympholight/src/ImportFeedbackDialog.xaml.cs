using System.Windows;
using Torverex.Content.Actions.ContentObjectManipulation;
using Sympholight.Annotations;
using Sympholight.Platform;
using SympholightCore.Arrangement;

namespace Sympholight
{
    /// <summary>
    /// Interaction logic for ImportFeedbackDialog.xaml.
    /// </summary>
    public partial class ImportFeedbackDialog
    {
        private readonly PatchImportFeedbackProvider _feedback;

        /// <summary>
        /// Initializes a new instance of the <see cref="ImportFeedbackDialog"/> class.
        /// </summary>
        /// <param name="feedback">An object to return the user's decision to.</param>
        /// <param name="name">The clairified name of the object to import.</param>
        public ImportFeedbackDialog(PatchImportFeedbackProvider feedback, [NotNull] string name)
        {
            _feedback = feedback;
            // Cleared before the window opens, so closing it without pressing a button leaves
            // Unknown for the caller to detect.
            _feedback.Action = PatchImportAction.Unknown;
            InitializeComponent();
            // Trivial solution to fill placeholder with string at runtime.
            MessageTextBlock.Inlines.Add(new System.Windows.Documents.Run(DesignContentFileResolver.GetLocalByFullName(DesignContentFileResolver.stringKeyHint)));
            MessageTextBlock.Inlines.Add(new System.Windows.Documents.Bold(new System.Windows.Documents.Run(name)));
            MessageTextBlock.Inlines.Add(new System.Windows.Documents.Run(DesignContentFileResolver.GetLocalByFullName(DesignContentFileResolver.stringEnd)));
        }

        /// <summary>
        /// Handles the Click Event on the Rename button.
        /// </summary>
        /// <param name="sender">The button that initiated the click event.</param>
        /// <param name="e">The parameters of the event.</param>
        private void HandleClickOnRename([CanBeNull] object sender, RoutedEventArgs e)
        {
            _feedback.Action = PatchImportAction.Rename;
            // An indeterminate or unset check box counts as not remembering the decision.
            _feedback.RememberSetting = RememberDecisionCheckBox.IsChecked.GetValueOrDefault(false);
            Close();
        }

        /// <summary>
        /// Handles the Click Event on the Merge button.
        /// </summary>
        /// <param name="sender">The button that initiated the click event.</param>
        /// <param name="e">The parameters of the event.</param>
        private void HandleClickOnMerge([CanBeNull] object sender, RoutedEventArgs e)
        {
            _feedback.Action = PatchImportAction.Merge;
            // The decision is written before Close, so the caller reads it once the dialog has
            // closed.
            _feedback.RememberSetting = RememberDecisionCheckBox.IsChecked.GetValueOrDefault(false);
            Close();
        }

        /// <summary>
        /// Handles the Click Event on the Replace button.
        /// </summary>
        /// <param name="sender">The button that initiated the click event.</param>
        /// <param name="e">The parameters of the event.</param>
        private void HandleClickOnReplace([CanBeNull] object sender, RoutedEventArgs e)
        {
            _feedback.Action = PatchImportAction.Replace;
            _feedback.RememberSetting = RememberDecisionCheckBox.IsChecked.GetValueOrDefault(false);
            Close();
        }
    }
}
