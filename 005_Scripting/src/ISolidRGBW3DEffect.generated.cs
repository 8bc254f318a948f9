/*
 * Extends ISolidChannelValueEffect for the 3D case with a settable RgbwColor Value.
 */
using Torverex.Scripting.Compatibility;


namespace Scripting
{
    public  interface ISolidRGBW3DEffect : Scripting.ISolidChannelValueEffect
    {
        RgbwColor Value { get; set; }
    }
}
