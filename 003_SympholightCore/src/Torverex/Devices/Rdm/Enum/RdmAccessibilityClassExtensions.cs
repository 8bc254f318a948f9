namespace Torverex.Devices.Rdm.Enum
{
    public static class RdmAccessibilityClassExtensions
    {
        /// <summary>
        /// True when the parameter also answers SET, i.e. its value can be written to the device.
        /// </summary>
        public static bool IsWriteable(this RdmAccessibilityClass accessibility)
        {
            return accessibility == RdmAccessibilityClass.GetSet;
        }
    }
}
