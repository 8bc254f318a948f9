namespace SympholightCore.Workflow.Blocks.Modbus.Model
{
    /// <summary>
    /// Identifiers of the Modbus device block's ports: the value ports are named by a prefix and
    /// the identifier of the device value.
    /// </summary>
    public static class ModbusConstants
    {
        public const string InputPortPrefix = "In_";

        public const string OutputPortPrefix = "Out_";

        public const string ExecutePortIdentifier = "Execute";
    }
}
