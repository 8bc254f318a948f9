namespace Torverex.Modbus.Util
{
    /// <summary>
    /// Kind of a group of preset values in the Modbus device block's settings: the values of one
    /// Modbus value group of the device, all values, or values picked one by one.
    /// </summary>
    public enum ModbusPresetGroupType
    {
        Individual,
        All,
        Modbus
    }
}
