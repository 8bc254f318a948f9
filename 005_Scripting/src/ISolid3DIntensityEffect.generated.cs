/*
 * Extends ISolidChannelValueEffect for the 3D case with a settable HdrIntensity Value.
 */
using Torverex.Scripting.Compatibility;


namespace Scripting
{
    public  interface ISolid3DIntensityEffect : Scripting.ISolidChannelValueEffect
    {
        HdrIntensity Value { get; set; }
    }
}
