/*
 * Extends ISolidChannelValueEffect for the 2D case with a settable HdrIntensity Value.
 */
using Torverex.Scripting.Compatibility;


namespace Scripting
{
    public  interface ISolid2DIntensityEffect : Scripting.ISolidChannelValueEffect
    {
        HdrIntensity Value { get; set; }
    }
}
