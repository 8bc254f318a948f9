// Stand-in for the product's renderer (Torverex.OldRenderEngine): a colour as three 8-bit DMX
// slots (red, green, blue), without colour-space conversion.
using System;
using Torverex.Scripting.Compatibility;

namespace Torverex.OldRenderEngine.Rendering.Data
{
    public sealed class DmxRgbColorConverter : IConverter<ProPhotoColor>
    {
        public static readonly DmxRgbColorConverter Instance = new DmxRgbColorConverter();

        public int SlotCount => 3;

        public void Convert(ProPhotoColor value, byte[] slots, int offset)
        {
            slots[offset] = ToByte(value.R);
            slots[offset + 1] = ToByte(value.G);
            slots[offset + 2] = ToByte(value.B);
        }

        internal static byte ToByte(float value)
        {
            return (byte)Math.Round(Math.Max(0f, Math.Min(1f, value)) * 255f);
        }
    }
}
