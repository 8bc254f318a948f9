/*
 * Extends ISolidChannelValueEffect for the 1D case with a settable HdrIntensity Value.
 */
using Torverex.Scripting.Compatibility;


namespace Scripting
{
    public  interface ISolid1DIntensityEffect : Scripting.ISolidChannelValueEffect
    {
        HdrIntensity Value { get; set; }
    }
}
