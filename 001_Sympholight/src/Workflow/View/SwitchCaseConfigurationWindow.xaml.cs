using System;
using System.Linq;
using Sympholight.Workflow.ViewModel;
using ActiproSoftware.Windows.Controls.Ribbon;
using SympholightCore.Workflow.Blocks.Misc.Model;
using SympholightCore.Workflow.Model;
using Sympholight.Commands;

namespace Sympholight.Workflow.View
{
    /// <summary>
    /// Interaction logic for SwitchCaseConfigurationWindow.xaml
    /// </summary>
    public partial class SwitchCaseConfigurationWindow
    {
        private readonly SwitchCaseViewModel viewModel;
        
        public SwitchCaseConfigurationWindow(SympholightWpfFrontend frontend, CommandManager undoRedoManager, IDesignTimeBlock block)
        {
            if (frontend == null)
            {
                throw new ArgumentNullException("frontend");
            }
            // The cast throws InvalidCastException when the block is not a
            // SwitchCaseDesignTimeBlock, and a null block throws NullReferenceException.
            this.viewModel = new SwitchCaseViewModel((SwitchCaseDesignTimeBlock)block, A.RibbonTabSwitcher.FocusWorkflowDesigner, undoRedoManager, block.Owner);

            // Bind the view model to the xaml
            this.DataContext = this.viewModel;

            // Initialize the xaml
            InitializeComponent();
        }

        /// <summary>
        /// Destroy runs on every close, whether OK, Cancel or the title bar closed the window.
        /// </summary>
        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);

            // Clean up the viewModel
            this.viewModel.Destroy();
        }

        #region OnClicks

        private void OnClickOk(object sender, System.Windows.RoutedEventArgs e)
        {
            // Update the model
            this.UpdateGUI();

            // Close the window with an ok flag.
            this.DialogResult = true;
            this.Close();
        }

        private void OnClickCancel(object sender, System.Windows.RoutedEventArgs e)
        {
            // Close the window with a cancel flag
            this.DialogResult = false;
            this.Close();
        }
        #endregion
        #region Get Model from GUI
        private void UpdateGUI()
        {
                this.viewModel.UpdateDesignTime();
        }
        #endregion
    }
}
