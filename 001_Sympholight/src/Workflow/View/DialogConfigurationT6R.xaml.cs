using ActiproSoftware.Windows.Controls.Ribbon;
using Sympholight.Commands;
using Sympholight.Workflow.ViewModel;
using System.Windows;

using SympholightCore.Workflow.Blocks.Endpoints.Model;
using SympholightCore.Workflow.Model;
namespace Sympholight.Workflow.View
{
  /// <summary>
  /// Interaction logic for DialogConfigurationT6R.xaml
  /// </summary>
  public partial class DialogConfigurationT6R : RibbonWindow
  {
    /// <summary>
    /// Runs the T6R variant of the GlassTouch configuration dialog over a
    /// GlassTouchT6RBlockViewModel. The view model is created first and serves as the data context.
    /// OK commits its values to the block with UpdateBlock and returns true, and Cancel returns
    /// false without committing.
    /// </summary>
    public DialogConfigurationT6R(SympholightWpfFrontend frontend, CommandManager undoRedoManager,
                                   IDesignTimeBlock block)
    {
      // The cast to GlassTouchDesignTimeBlock throws for other block types. It is assigned before
      // InitializeComponent so the XAML bindings resolve against it.
      this.DataContext = new GlassTouchT6RBlockViewModel((GlassTouchDesignTimeBlock)block, block.Owner, undoRedoManager, A.RibbonTabSwitcher.FocusWorkflowDesigner);
      this.InitializeComponent();
    }
    private void OnClickOk(object sender, RoutedEventArgs e)
    {
      ((GlassTouchT6RBlockViewModel)this.DataContext).UpdateBlock();
      this.DialogResult = true;
      this.Close();
    }
    private void OnClickCancel(object sender, RoutedEventArgs e)
    {
      this.DialogResult = false;
      this.Close();
    }
  }
}
