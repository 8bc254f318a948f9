/*
 * Extends IRuntimeContentObject for intensity fades with a settable HdrIntensity named
 * StopIntensity.
 */
using Torverex.Scripting.Compatibility;


namespace Scripting
{
    public  interface IFadeIntensityEffect : Scripting.IRuntimeContentObject
    {
        HdrIntensity StopIntensity { get; set; }
    }
}
