namespace Torverex.Base.Utils
{
    /// <summary>
    /// Swaps the bytes of numbers between the byte orders of the line and of the machine.
    /// </summary>
    public static class ByteOrderExtensions
    {
        /// <summary>
        /// The number with its two bytes swapped (0x1234 becomes 0x3412).
        /// </summary>
        public static ushort ReverseBytes(this ushort value)
        {
            return (ushort) (value << 8 | value >> 8);
        }
    }
}
