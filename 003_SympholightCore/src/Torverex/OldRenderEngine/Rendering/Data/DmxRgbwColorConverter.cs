// Stand-in for the product's renderer (Torverex.OldRenderEngine): an RGBW colour as four 8-bit
// DMX slots (red, green, blue, white); the profile's colour maths is not rebuilt here.
using Torverex.Scripting.Compatibility;

namespace Torverex.OldRenderEngine.Rendering.Data
{
    public sealed class DmxRgbwColorConverter : IConverter<RgbwColor>
    {
        public DmxRgbwColorConverter(ColorProfile profile)
        {
            Profile = profile;
        }

        public ColorProfile Profile { get; }

        public int SlotCount => 4;

        public void Convert(RgbwColor value, byte[] slots, int offset)
        {
            slots[offset] = DmxRgbColorConverter.ToByte(value.R);
            slots[offset + 1] = DmxRgbColorConverter.ToByte(value.G);
            slots[offset + 2] = DmxRgbColorConverter.ToByte(value.B);
            slots[offset + 3] = DmxRgbColorConverter.ToByte(value.W);
        }
    }
}
