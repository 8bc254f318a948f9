using ActiproSoftware.Windows.Controls.Ribbon;
using Sympholight.Commands;
using Sympholight.Workflow.ViewModel;
using SympholightCore.Workflow.Blocks.Endpoints.Model;
using SympholightCore.Workflow.Model;
using System.Windows;

namespace Sympholight.Workflow.View
{
	/// <summary>
	/// Interaction logic for DialogConfigurationT12.xaml
	/// </summary>
	// ReSharper disable once RedundantExtendsListEntry
	/// <seealso cref="ActiproSoftware.Windows.Controls.Ribbon.RibbonWindow" />
	/// <seealso cref="System.Windows.Markup.IComponentConnector" />
	public partial class DialogConfigurationT12 : RibbonWindow
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="DialogConfigurationT12" /> class.
		/// </summary>
		/// <param name="frontend">The frontend.</param>
		/// <param name="undoRedoManager">The undo redo manager.</param>
		/// <param name="block">The block.</param>
		public DialogConfigurationT12(SympholightWpfFrontend frontend, CommandManager undoRedoManager, IDesignTimeBlock block)
		{
			// The cast throws InvalidCastException if block is not a GlassTouchDesignTimeBlock,
			// and a null block throws when Owner is read.
			DataContext = new GlassTouchT12BlockViewModel((GlassTouchDesignTimeBlock)block, block.Owner, undoRedoManager, A.RibbonTabSwitcher.FocusWorkflowDesigner);
			InitializeComponent();
		}

		private void OnClickOk(object sender, RoutedEventArgs e)
		{
			((GlassTouchT12BlockViewModel)DataContext).UpdateBlock();
			// Callers of ShowDialog get true only after UpdateBlock has written the edits to the
			// block.
			DialogResult = true;
			Close();
		}

		private void OnClickCancel(object sender, RoutedEventArgs e)
		{
			DialogResult = false;
			Close();
		}
	}
}
