/*
 * Opens a multi-delay block's configuration window. After rejecting a null frontend, it builds a
 * view model from the command manager and the block and installs it as DataContext before
 * InitializeComponent, so XAML bindings resolve against it.
 */
using System;
using System.Windows;
using Sympholight.Commands;
using Sympholight.Workflow.ViewModel;
using SympholightCore.Workflow.Model;

namespace Sympholight.Workflow.View
{
    /// <summary>
    /// Interaction logic for MultiDelayBlockConfigurationWindow.xaml
    /// </summary>
    public partial class MultiDelayBlockConfigurationWindow
    {

        public MultiDelayBlockConfigurationWindow(SympholightWpfFrontend frontend,
            CommandManager undoRedoManager,
            IDesignTimeBlock block)
        {
            if (frontend == null)
            {
                throw new ArgumentNullException("frontend");
            }

            var viewModel = new MultiDelayBlockConfigurationViewModel(undoRedoManager, block);
            // Setting DataContext before the XAML loads lets every binding in the window see the
            // view model.
            this.DataContext = viewModel;

            this.InitializeComponent();
        }
    }
}
