using System;
using System.Windows;
using ActiproSoftware.Windows.Controls.Ribbon;
using Sympholight.Commands;
using Sympholight.Workflow.ViewModel;
using SympholightCore.Workflow.Model;

namespace Sympholight.Workflow.View
{
	/// <summary>
	/// Interaction logic for DaliGroupConfigurationWindow.xaml
	/// </summary>
	/// <seealso cref="RibbonWindow" />
	/// <seealso cref="System.Windows.Markup.IComponentConnector" />
	public partial class DaliGroupConfigurationWindow
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="DaliGroupConfigurationWindow" /> class.
		/// </summary>
		/// <param name="frontend">The frontend.</param>
		/// <param name="undoRedoManager">The undo redo manager.</param>
		/// <param name="block">The block.</param>
		/// <exception cref="System.ArgumentNullException">
		/// </exception>
		public DaliGroupConfigurationWindow(SympholightWpfFrontend frontend, CommandManager undoRedoManager, IDesignTimeBlock block)
		{
			// Parameter Checks
			// ReSharper disable once ConditionIsAlwaysTrueOrFalse
			if (block == null) throw new ArgumentNullException(nameof(block));

			// Build the window
			DataContext = new DaliGroupConfigurationViewModel(undoRedoManager, A.RibbonTabSwitcher.FocusWorkflowDesigner, block);

			InitializeComponent();
		}

		/// <summary>
		/// UpdateBlock runs only on OK, so Cancel leaves the block unchanged.
		/// </summary>
		private void HandleButtonOkClick(object sender, RoutedEventArgs e)
		{
			((DaliGroupConfigurationViewModel)DataContext).UpdateBlock();
			// DialogResult is never set here, so a caller using ShowDialog gets false on both
			// buttons and cannot tell OK from Cancel.
			Close();
		}

		private void HandleButtonCancelClick(object sender, RoutedEventArgs e)
		{
			Close();
		}
	}
}
