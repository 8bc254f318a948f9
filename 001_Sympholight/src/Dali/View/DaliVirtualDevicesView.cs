using System.Windows.Controls;

namespace Sympholight.Dali.View
{
    /// <summary>
    /// The DALI virtual devices view in the Setup tab's DALI/RDM tool window (plain control: the main window only creates and places it).
    /// </summary>
    public class DaliVirtualDevicesView : UserControl
    {
    }
}
