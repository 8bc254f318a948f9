namespace Sympholight.PropertyEditor.SystemModel
{
    /// <summary>
    /// Category, property name and description texts of the device property grid.
    /// The table with the texts is not in this tree: each entry gives back its own key.
    /// </summary>
    internal static class DevicePropertyGridStrings
    {
        public static string PropertyDescription_LiveDeviceAddress => nameof(PropertyDescription_LiveDeviceAddress);
        public static string PropertyDescription_SerialNo => nameof(PropertyDescription_SerialNo);
        public static string PropertyGraph_General => nameof(PropertyGraph_General);
        public static string PropertyGrid_DeviceInfo => nameof(PropertyGrid_DeviceInfo);
        public static string PropertyGrid_Ethernet => nameof(PropertyGrid_Ethernet);
        public static string PropertyGrid_General => nameof(PropertyGrid_General);
        public static string PropertyGrid_Network => nameof(PropertyGrid_Network);
        public static string PropertyGrid_RelayControl => nameof(PropertyGrid_RelayControl);
        public static string PropertyGrid_Relays => nameof(PropertyGrid_Relays);
        public static string PropertyGrid_Settings => nameof(PropertyGrid_Settings);
        public static string PropertyGrid_Status => nameof(PropertyGrid_Status);
        public static string PropertyGrid_Wifi => nameof(PropertyGrid_Wifi);
        public static string PropertyName_Address => nameof(PropertyName_Address);
        public static string PropertyName_EDmxEBusModuleUID => nameof(PropertyName_EDmxEBusModuleUID);
        public static string PropertyName_Mac => nameof(PropertyName_Mac);
        public static string PropertyName_UniqueId => nameof(PropertyName_UniqueId);
    }
}
