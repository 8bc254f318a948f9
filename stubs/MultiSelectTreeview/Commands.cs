// Stand-in for the MultiSelectTreeview library: the routed commands of the controllers tree's menu.
using System.Windows.Input;

namespace MultiSelectTreeViewLib.Controls
{
    /// <summary>The commands offered by the tree's context menu.</summary>
    public static class Commands
    {
        public static readonly RoutedUICommand ConfiguretNetwork = new RoutedUICommand("Configure network", nameof(ConfiguretNetwork), typeof(Commands));
        public static readonly RoutedUICommand UploadFile = new RoutedUICommand("Upload file", nameof(UploadFile), typeof(Commands));
        public static readonly RoutedUICommand ModifyModbusDevice = new RoutedUICommand("Modify Modbus device", nameof(ModifyModbusDevice), typeof(Commands));
        public static readonly RoutedUICommand RecordControllerConfiguration = new RoutedUICommand("Record configuration", nameof(RecordControllerConfiguration), typeof(Commands));
        public static readonly RoutedUICommand LoadControllerConfiguration = new RoutedUICommand("Load configuration", nameof(LoadControllerConfiguration), typeof(Commands));
        public static readonly RoutedUICommand SaveControllerConfiguration = new RoutedUICommand("Save configuration", nameof(SaveControllerConfiguration), typeof(Commands));
    }
}
