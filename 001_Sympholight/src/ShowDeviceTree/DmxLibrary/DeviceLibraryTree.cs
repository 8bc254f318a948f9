using System.Windows.Controls;

namespace Sympholight.ShowDeviceTree.DmxLibrary
{
    /// <summary>
    /// The device library tree in the Setup tab's device library tool window (plain control: the main window only creates and places it).
    /// </summary>
    public class DeviceLibraryTree : UserControl
    {
    }
}
