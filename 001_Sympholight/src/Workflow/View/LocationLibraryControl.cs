using System.Windows.Controls;

namespace Sympholight.Workflow.View
{
    /// <summary>
    /// The location library's part of the astronomic block dialog (plain control: the dialog only
    /// places it).
    /// </summary>
    public class LocationLibraryControl : UserControl
    {
    }
}
