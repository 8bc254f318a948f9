namespace Torverex.Modbus.Util
{
    /// <summary>
    /// Small icon shown beside a Modbus value's unit in the Modbus device block's settings: a bar
    /// for the raw value, a sine for the scaled value.
    /// </summary>
    public enum MiniIconType
    {
        otBalken,
        otSinus
    }
}
