/*
 * Asks for a name for an InfraredPort, which is used as the data context. OK copies the text box
 * value into PortName and accepts the dialog.
 */
using ActiproSoftware.Windows.Controls.Ribbon;
using System.Windows;
using Sympholight.Workflow.ViewModel;

namespace Sympholight.Workflow.View
{
  /// <summary>
  /// Interaction logic for EnterPortNameDialog.xaml
  /// </summary>
  public partial class EnterPortNameDialog : RibbonWindow
  {
    public EnterPortNameDialog(InfraredPort port)
    {
      this.DataContext = port;
      this.InitializeComponent();
    }

    void OnClickOk(object sender, RoutedEventArgs e)
    {
      // An empty name does nothing, leaving the dialog open and the port unchanged.
      if (this.portName.Text.Length > 0)
      {
        ((InfraredPort)this.DataContext).PortName = this.portName.Text;
        this.DialogResult = true;
      }
    }
  }

}
