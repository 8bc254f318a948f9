namespace Sympholight.PropertyEditor.SystemModel
{
    /// <summary>
    /// Display names and descriptions of the bus interface settings in the device property grid.
    /// The table with the texts is not in this tree: each entry gives back its own key.
    /// </summary>
    internal static class Localized
    {
        public static string Get_BasicProperties => nameof(Get_BasicProperties);
        public static string Get_Baudrate => nameof(Get_Baudrate);
        public static string Get_DaliConfiguration => nameof(Get_DaliConfiguration);
        public static string Get_Databits => nameof(Get_Databits);
        public static string Get_DisplayNameIo => nameof(Get_DisplayNameIo);
        public static string Get_DtrEnable => nameof(Get_DtrEnable);
        public static string Get_Input => nameof(Get_Input);
        public static string Get_IsActive => nameof(Get_IsActive);
        public static string Get_ModbusActiveDescription => nameof(Get_ModbusActiveDescription);
        public static string Get_ModbusInterface => nameof(Get_ModbusInterface);
        public static string Get_None => nameof(Get_None);
        public static string Get_Parity => nameof(Get_Parity);
        public static string Get_Port => nameof(Get_Port);
        public static string Get_ReadTimeout => nameof(Get_ReadTimeout);
        public static string Get_RelaisInterface => nameof(Get_RelaisInterface);
        public static string Get_RtsMode => nameof(Get_RtsMode);
        public static string Get_Stopbits => nameof(Get_Stopbits);
        public static string Get_WriteTimeout => nameof(Get_WriteTimeout);
        public static string Get_XonXoff => nameof(Get_XonXoff);
    }
}
