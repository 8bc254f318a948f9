using System;
using System.Windows;
using System.Windows.Controls;
using ActiproSoftware.Windows.Controls.Ribbon;
using Sympholight.Workflow.ViewModel;
using SympholightCore.Workflow.Blocks.Misc.Model;
using SympholightCore.Workflow.Model;
using Sympholight.Commands;

namespace Sympholight.Workflow.View
{
    /// <summary>
    /// Interaction logic for TimeConfigurationWindow.xaml
    /// </summary>
    public partial class TimeConfigurationWindow
    {
        private readonly TimeConfigurationViewModel viewModel;

        public TimeConfigurationWindow(SympholightWpfFrontend frontend, CommandManager undoRedoManager, IDesignTimeBlock block)
        {
            // There is no null check here; a null frontend or block throws NullReferenceException.
            this.viewModel = new TimeConfigurationViewModel(undoRedoManager, A.RibbonTabSwitcher.FocusWorkflowDesigner, block, block.Owner);

            // Bind the view model to the xaml
            this.DataContext = this.viewModel;

            // Initialize the xaml
            InitializeComponent();

            // Changing the name of the window depending on the entry-point
            if (block.Type == TimeTriggerBlock.Type)
            {
                this.DocumentName = "Time-Trigger";
            }
            else if (block.Type == TimeConditionBlock.Type)
            {
                this.DocumentName = "Time-Condition";
            }

            // This runs after InitializeComponent, so the spec values load into controls that
            // already exist.
            this.viewModel.InitializeFromSpec();
        }

        #region OnClicks
        private void HandleOKButtonClick(object sender, RoutedEventArgs e)
        {
            // This applies the edit; Cancel skips it, so nothing changes on the block.
            this.viewModel.UpdateBlock();

            // Close the window with an ok flag
            this.DialogResult = true;
            this.Close();
        }

        private void HandleCancelButtonClick(object sender, RoutedEventArgs e)
        {
            // Close the window with a cancel flag
            this.DialogResult = false;
            this.Close();
        }

        /// <summary>
        /// This also handles Initialized, so each combo box starts on its first item.
        /// </summary>
        private void OnDropDownClosed(object sender, EventArgs e)
        {
            ComboBox comboBox = (ComboBox)sender;
            // Clearing first forces a selection change even when item 0 was already selected, so
            // the combo box always shows item 0 again.
            comboBox.SelectedItem = null;
            // This throws ArgumentOutOfRangeException when the combo box has no items.
            comboBox.SelectedItem = comboBox.Items[0];
        }
        #endregion
    }
}
