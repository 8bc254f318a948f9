namespace SympholightCore.Modbus
{
    /// <summary>
    /// The IDs of the Modbus device configurations the program brings along (the I/O modules
    /// SPX 44210 and SPX 44220). The product's own ID texts are not in this source tree; each ID
    /// here is made from the module's number alone, so a show made by the product, which names
    /// the product's IDs, does not find these configurations.
    /// </summary>
    internal static class GuidStr
    {
        public const string GUIDString_ModbusDevice_Id501 = "00000000-0000-0000-0000-000000000501";

        public const string GUIDString_ModbusDevice_Id502 = "00000000-0000-0000-0000-000000000502";
    }
}
