/*
 * Edits a network transfer block through a NetworkTransferBlockViewModel, which is built from the
 * block, the command manager and the block's owner. OK pushes changes back with UpdateDesignTime
 * and reports DialogResult true, while Cancel reports false. Import and Export read and write XML
 * configuration files chosen through file dialogs, and they show failures in a message box instead
 * of throwing. OnClosed destroys the view model after the base close logic.
 */
using System;
using System.Windows;
using Microsoft.Win32;
using Sympholight.Commands;
using SympholightCore.Workflow.Model;
using MessageBox = Sympholight.MessageBoxThemed.MessageBox;
using Sympholight.Workflow.ViewModel;

namespace Sympholight.Workflow.View
{
    /// <summary>
    /// Interaction logic for NetworkTransferConfigurationWindow.xaml
    /// </summary>
    public partial class NetworkTransferConfigurationWindow
    {
        /// <summary>
        /// The one view model for this window; it is also the DataContext, and it is destroyed on
        /// close.
        /// </summary>
        private readonly NetworkTransferBlockViewModel viewModel;

        public NetworkTransferConfigurationWindow(SympholightWpfFrontend frontend,
            CommandManager undoRedoManager,
            IDesignTimeBlock block)
        {
            if (frontend == null)
            {
                throw new ArgumentNullException("frontend");
            }

            this.viewModel = new NetworkTransferBlockViewModel(block, A.RibbonTabSwitcher.FocusWorkflowDesigner, undoRedoManager, block.Owner);
            this.DataContext = this.viewModel;

            this.InitializeComponent();
        }

        protected override void OnClosed(EventArgs e)
        {
            // Base handling runs first, so Closed subscribers run before the view model is
            // destroyed.
            base.OnClosed(e);

            this.viewModel.Destroy();
        }

        private void OnClickOk(object sender, RoutedEventArgs e)
        {
            this.UpdateBlock();
            // DialogResult true tells a ShowDialog caller that the block was updated.
            this.DialogResult = true;
            this.Close();
        }

        private void OnClickCancel(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
            this.Close();
        }

        private void OnClickImport(object sender, RoutedEventArgs e)
        {
            var dlg = new OpenFileDialog();
            dlg.DefaultExt = ".xml";
            dlg.Filter = "Config files (.xml)|*.xml";

            if (dlg.ShowDialog() != true)
            {
                return;
            }

            // This stays false when there are no group or port entries, because no question is
            // asked then.
            bool importCSV8Bit = false;

            // The question is asked only when entries exist. Yes imports the csv8bit file too, No
            // imports without it, and Cancel stops without touching the view model.
            if (this.viewModel.GroupEntries.Count > 0 || this.viewModel.PortEntries.Count > 0)
            {
                MessageBoxResult result = MessageBox.Show(this, "The import will discard all your local changes. Would you like also to import a csv8bit file?", this.ApplicationName, MessageBoxButton.YesNoCancel, MessageBoxImage.Question, MessageBoxResult.Yes);
                importCSV8Bit = result == MessageBoxResult.Yes;
                if (result == MessageBoxResult.Cancel)
                {
                    return;
                }
            }

            try
            {
                // Any exception from the import is caught and its message is shown to the user.
                viewModel.ImportFromFile(dlg.FileName, importCSV8Bit);
            }
            catch (Exception ex)
            {
                MessageBox.Show(this, "Import failed:\n" + ex.Message, this.ApplicationName, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        private void OnClickExport(object sender, RoutedEventArgs e)
        {
            var dlg = new SaveFileDialog();
            dlg.DefaultExt = ".xml";
            dlg.Filter = "Config files (.xml)|*.xml";
            
            if (dlg.ShowDialog() != true)
            {
                return;
            }

            try
            {
                // Export has no confirmation step; a failure is reported the same way as an import
                // failure.
                viewModel.ExportToFile(dlg.FileName);
            }
            catch (Exception ex)
            {
                MessageBox.Show(this, "Export failed:\n" + ex.Message, this.ApplicationName, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        private void UpdateBlock()
        {
            // Writes the view model's state into the design-time block.
            this.viewModel.UpdateDesignTime();
        }
    }
}
