using System;
using System.Windows;
using Sympholight.Commands;
using Sympholight.Workflow.ViewModel;
using SympholightCore.Workflow.Blocks.Misc.Model;
using SympholightCore.Workflow.Model;

namespace Sympholight.Workflow.View
{
	/// <summary>
	/// Interaction logic for AstronomicConditionConfigurationWindow.xaml
	/// </summary>
	/// <seealso cref="ActiproSoftware.Windows.Controls.Ribbon.RibbonWindow" />
	/// <seealso cref="System.Windows.Markup.IComponentConnector" />
	public partial class AstronomicConditionConfigurationWindow
	{
		private readonly AstronomicConditionViewModel viewModel;

		/// <summary>
		/// Initializes a new instance of the <see cref="AstronomicConditionConfigurationWindow" /> class.
		/// </summary>
		/// <param name="frontend">The frontend.</param>
		/// <param name="undoRedoManager">The undo redo manager.</param>
		/// <param name="block">The block.</param>
		/// <exception cref="System.ArgumentNullException">
		/// </exception>
		public AstronomicConditionConfigurationWindow(SympholightWpfFrontend frontend, CommandManager undoRedoManager, IDesignTimeBlock block)
		{
			// Parameter Checks
			if (frontend == null) throw new ArgumentNullException(nameof(frontend));
			if (undoRedoManager == null) throw new ArgumentNullException(nameof(undoRedoManager));
			if (block == null) throw new ArgumentNullException(nameof(block));

			// Build the window
			viewModel = new AstronomicConditionViewModel(undoRedoManager, A.RibbonTabSwitcher.FocusWorkflowDesigner, block, frontend.Backend.Core.DateTimeProvider, frontend.Backend.Configuration, frontend.Backend.Core.LocationLibrary);

			// Set the document context
			DataContext = viewModel;

			// DataContext is set before InitializeComponent so bindings in the XAML resolve
			// against the view model on first load.
			InitializeComponent();

			// Apply the configuration specified
			if (block.Type == AstronomicTriggerBlock.Type)
			{
				// DocumentName depends on the block type; any other type leaves it at its default.
				DocumentName = "AstronomicTriggerConfiguration";
			}
			else if (block.Type == AstronomicConditionBlock.Type)
			{
				DocumentName = "AstronomicConditionConfiguration";
			}
			// Runs after InitializeComponent, so the values loaded from the block's spec reach
			// controls that already exist.
			viewModel.InitializeFromSpec();
		}

		private void HandleOKButtonClick(object sender, RoutedEventArgs e)
		{
			// The spec is written only on OK; Cancel closes without touching the block.
			viewModel.UpdateSpec();
			// Setting DialogResult closes a window shown with ShowDialog, so the Close call after
			// it matters only when the window was shown another way.
			DialogResult = true;
			Close();
		}

		private void HandleCancelButtonClick(object sender, RoutedEventArgs e)
		{
			DialogResult = false;
			Close();
		}
	}
}
